/*
 * Serializable material list. CrossSection compares its entries by name against the materials it
 * hides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MaterialGroup
{
    public List<Material> m_Materials = null;
}

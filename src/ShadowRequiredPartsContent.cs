/*
 * Serializable list of parts for the inspector, each one wrapped in RequiredPart.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RequiredPart
{
    public Part m_Part;
}

public class ShadowRequiredPartsContent: MonoBehaviour
{
    public List<RequiredPart>  Parts;
}

/*
 * Registers every Box under this object, inactive ones included, as a static singleton. It also
 * holds the box-opening sound that Box plays. FindBox returns the first box whose GameObject name
 * matches, or null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoxManager : MonoBehaviour
{
    public static BoxManager Instance = null;

    public AudioClip BoxOpening;

    private List<Box> m_Boxes;

    public List<Box> boxes
    {
        get
        {
            return m_Boxes;
        }
    }

    void Awake()
    {
        Instance = this;

        m_Boxes = new List<Box>();
        m_Boxes = GetComponentsInChildren<Box>(true).ToList();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public Box FindBox(string boxName)
    {
        return boxes.Find(box => box.name == boxName);
    }
}

/*
 * Base for one border step, which queues its work from ProcessBorder.
 */
using UnityEngine;

public abstract class PhotoBorderProcedureBase : MonoBehaviour
{
    public abstract void ProcessBorder();
}

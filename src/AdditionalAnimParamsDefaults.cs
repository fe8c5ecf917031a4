/*
 * Inspector-held list of AnimParam entries kept on a scene object.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdditionalAnimParamsDefaults  : MonoBehaviour
{
	public List <AnimParam>  AnimParams;
}

/*
 * Holds an ID, a numeric type, string parameters and an entity name, plus a static MaxTempID.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VirtualTempObject : MonoBehaviour
{
	public long ID;
	public long Type;
	public string[] Params;
	public VirtualTempObjectEntityName EntityName;

	public static long MaxTempID = Int64.MinValue;
}

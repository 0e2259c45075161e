/*
 * Wraps a Vector3 array so it serializes as one field.
 */
using UnityEngine;
using System;

[Serializable]
public class NestedVector3
{
    public Vector3[] vector3s;
}

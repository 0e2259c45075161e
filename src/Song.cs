using UnityEngine;
using System;
/// <summary>
/// Serializable so songs can be set up in the inspector.
/// </summary>
[Serializable]
public partial class Song
{
}

/*
 * Defines a named group of string options whose current value is read through a Func<int> and
 * written through a UnityAction<int>.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace PuzzleCore;

[Serializable]
public struct DynamicFeatureGroup
{
    public string name;
    public string[] options;
    public UnityAction<int> setValue;
    public Func<int> getValue;
}

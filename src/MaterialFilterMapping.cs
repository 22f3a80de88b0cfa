/*
 * Pairs a material with a list of mesh filters.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialFilterMapping
{
    public Material Mat;
    public List<MeshFilter> Filters;
}

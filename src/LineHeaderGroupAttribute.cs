/*
 * Attribute with three constructor overloads taking a path plus optional height, colour or
 * method-name arguments; no constructor keeps any argument in a field.
 */
using System;
using UnityEngine;

public class LineHeaderGroupAttribute : Attribute
{
    #region Method

    public LineHeaderGroupAttribute(string path)
    {
    }

    public LineHeaderGroupAttribute(string path, float _height, float r, float g, float b, float a = 1f)
    {
    }

    public LineHeaderGroupAttribute(string path, float _height, string _sMethod, string _sGetComments = "", string _sSetComments = "")
    {
    }

    #endregion
}

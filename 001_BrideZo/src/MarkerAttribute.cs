/*
 * Empty attribute with no members, applied to its own declaration.
 */
using System;

[Marker]
internal sealed class MarkerAttribute : Attribute
{
    public MarkerAttribute() : base()
    {

    }
}

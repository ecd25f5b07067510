/*
 * Parameterless attribute with no members, itself tagged with Marker.
 */
using System;

[Marker]
internal sealed class NoteAttribute : System.Attribute {
    public NoteAttribute() {
    }
}

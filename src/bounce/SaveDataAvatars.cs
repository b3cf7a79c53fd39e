/*
 * A serializable save-data type that adds no fields of its own.
 */
using System;
using System.Runtime.Serialization;

namespace bounce;

[Serializable]
public class SaveDataAvatars : AutoSerializableData
{
    public SaveDataAvatars()
    {
    }

    /// <summary>
    /// Deserialization constructor; the base class restores all state from info.
    /// </summary>
    public SaveDataAvatars(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
    {
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace bounce
{
    /// <summary>
    /// Base of the save classes: the formatter gets every field of the derived class by name,
    /// and the restore-time constructor sets back each stored value whose field still exists
    /// with a matching type. A field the stored data lacks (a save from an older build) keeps
    /// its initial value; a stored name the class no longer has is skipped.
    /// </summary>
    [Serializable]
    public abstract class AutoSerializableData : ISerializable
    {
        protected AutoSerializableData()
        {
        }

        protected AutoSerializableData(SerializationInfo info, StreamingContext ctxt)
        {
            Dictionary<string, FieldInfo> dFields = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo oField in getFields()) dFields[oField.Name] = oField;

            foreach (SerializationEntry oEntry in info)
            {
                FieldInfo oField;
                if (!dFields.TryGetValue(oEntry.Name, out oField)) continue;

                Type tField = oField.FieldType;
                if (oEntry.Value == null ? !tField.IsValueType : tField.IsInstanceOfType(oEntry.Value))
                {
                    oField.SetValue(this, oEntry.Value);
                }
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (FieldInfo oField in getFields())
            {
                info.AddValue(oField.Name, oField.GetValue(this), oField.FieldType);
            }
        }

        /// <summary>
        /// Instance fields, public or not, declared below this class, less [NonSerialized] ones.
        /// </summary>
        private IEnumerable<FieldInfo> getFields()
        {
            for (Type t = GetType(); t != typeof(AutoSerializableData); t = t.BaseType)
            {
                foreach (FieldInfo oField in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!oField.IsNotSerialized) yield return oField;
                }
            }
        }
    }
}

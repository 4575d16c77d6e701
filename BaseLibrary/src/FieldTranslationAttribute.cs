using System;

namespace BaseLibrary
{
    /// <summary>
    /// Marks a property that the translators fill from a member of the source object: FieldName
    /// names that member (the property's own name when empty), ParentField the source member
    /// that holds it, and IsEntityReferenceKey reads it from the "...Reference" property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class FieldTranslationAttribute : Attribute
    {
        public string FieldName { get; set; }
        public string ParentField { get; set; }
        public bool IsEntityReferenceKey { get; set; }
    }

    /// <summary>
    /// A key and its text, created by the translators' key-value methods.
    /// </summary>
    public interface IKeyValueTranslatableContract<TKey>
    {
        TKey Key { get; set; }
        string Value { get; set; }
    }

    /// <summary>
    /// Thrown when a property can't be translated; the failure is the inner exception.
    /// </summary>
    [Serializable]
    public class TranslationException : Exception
    {
        public TranslationException(string message, Exception innerException) : base(message, innerException) { }
    }
}

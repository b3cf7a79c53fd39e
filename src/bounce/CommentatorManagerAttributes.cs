using System;

namespace bounce
{
    /**
     * Atributos de mensajería del Commentator Manager
     */

    // Sirve para que el CommentatorManager sepa qué métodos puede invocar
    [AttributeUsage(AttributeTargets.Method)]
    public class NarrationCheck : Attribute
    {
    }

    /// <summary>
    /// Marks fields that take a localized value; a null key is allowed when the field gives none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectLocalization : Attribute
    {
        public readonly string LocalizationKey;
        public InjectLocalization(string localizationKey = null) => LocalizationKey = localizationKey;
    }
}

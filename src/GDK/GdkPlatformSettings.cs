/*
 * Holds static, writable configuration strings for the GDK platform; any code can read or replace
 * them at runtime.
 */
using System;

namespace GDK
{
    public static class GdkPlatformSettings
    {
        public static string gameConfigTitleId = "TITLE_ID_PLACEHOLDER";
        public static string gameConfigScid = "SCID_PLACEHOLDER";

        /// <summary>
        /// Passing false makes uses of this field compile with a warning rather than an error.
        /// </summary>
        [Obsolete("gameConfigSandbox will be removed in future releases. Please do not use.", false)]
        public static string gameConfigSandbox = "";
    }
}

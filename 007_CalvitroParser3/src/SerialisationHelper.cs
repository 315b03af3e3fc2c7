/*
 * Resolves a type from an assembly-qualified name by searching the loaded assemblies first and
 * falling back to Type.GetType.
 */
using System;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Calvitro.Parser3
{
    internal static class SerialisationHelper
    {
        /// <summary>
        /// Both patterns need the exact ", " separators and all parts. A name without Version,
        /// Culture and PublicKeyToken goes straight to Type.GetType.
        /// </summary>
        static Regex m_regType = new Regex(@"^([^,]+), ([^,]+), Version=([^,]+), Culture=([^,]+), PublicKeyToken=([^,]+)$", RegexOptions.Compiled);
        static Regex m_regAssembly = new Regex(@"^([^,]+), Version=([^,]+), Culture=([^,]+), PublicKeyToken=([^,]+)$", RegexOptions.Compiled);

        public static System.Type GetType(string typeQualifiedName)
        {
            Type type = null;
            Match m = m_regType.Match(typeQualifiedName);
            if (m.Success)
            {
                String assVersion = m.Groups[2].Value;
                String nameSpaceClass = m.Groups[1].Value;
                foreach (Assembly valAss in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // The type string's second component is compared with the simple name of each
                    // loaded assembly. A later match overwrites the result of an earlier one.
                    if (m_regAssembly.Match(valAss.FullName).Groups[1].Value == assVersion)
                    {
                        type = valAss.GetType(nameSpaceClass);
                    }
                }
            }
            // This fallback also runs when the name matched but no loaded assembly held the type.
            if (type == null)
            {
                type = System.Type.GetType(typeQualifiedName);
            }
            return type;

        }
    }
}

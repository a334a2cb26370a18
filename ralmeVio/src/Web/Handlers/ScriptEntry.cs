/*
 * Identifies a script embedded as a manifest resource in an assembly and reads it out as text. Two
 * entries are equal when their assembly and resource names match; culture plays no part in
 * equality or hashing. GetScript gets the assembly through LoadAssembly, which loads it once and
 * keeps it, and then reads the named resource to the end.
 */
using System.IO;
using System.Web.UI;

namespace ralmeVio.Web.Handlers
{
    internal class ScriptEntry
    {
        private System.Reflection.Assembly _loadedAssembly;
        public readonly string Assembly;
        public readonly string Culture;
        public bool Loaded;
        public readonly string Name;

        /// <summary>
        /// Entries built from a ScriptReference always carry a null culture.
        /// </summary>
        public ScriptEntry(ScriptReference scriptReference)
            : this(scriptReference.Assembly, scriptReference.Name, null)
        {
        }

        public ScriptEntry(string assembly, string name, string culture)
        {
            Assembly = assembly;
            Name = name;
            Culture = culture;
        }

        /// <summary>
        /// Only Assembly and Name are compared, so entries differing only in culture count as
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ScriptEntry se = (ScriptEntry)obj;

            return ((se.Assembly == Assembly) && (se.Name == Name));
        }

        /// <summary>
        /// XOR of the two name hashes, which agrees with Equals because both use only Assembly and
        /// Name.
        /// </summary>
        public override int GetHashCode()
        {
            return (Assembly.GetHashCode() ^ Name.GetHashCode());
        }

        public string GetScript()
        {
            string scriptBlock;

            using (Stream resStream = LoadAssembly().GetManifestResourceStream(Name))
            {
                using (StreamReader microsoftAjax = new StreamReader(resStream))
                {
                    scriptBlock = microsoftAjax.ReadToEnd();
                }
            }

            return scriptBlock;
        }

        /// <summary>
        /// Assembly.Load takes the stored Assembly string as an assembly name, and the result is
        /// kept in _loadedAssembly so later calls reuse it.
        /// </summary>
        public System.Reflection.Assembly LoadAssembly()
        {
            if (null == _loadedAssembly)
            {
                _loadedAssembly = System.Reflection.Assembly.Load(Assembly);
            }

            return _loadedAssembly;
        }
    }
}

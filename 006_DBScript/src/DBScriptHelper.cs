/*
 * Turns a dotted version string into a class name, creates that class by reflection and returns
 * its script list, or an empty list when no matching IDBVersion type exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBScript
{
    public class DBScriptHelper
    {
        public List<Tuple<int, string, string>> GetScript(string dbVersion)
        {
            var retVal = new List<Tuple<int, string, string>>();

            var versionDigits = new string(dbVersion.Where(c => c != '.').ToArray());

            // The "as" cast yields null when the type loads but does not implement IDBVersion,
            // which falls through to the empty list.
            var objDb = GetInstance("DBScript.DBVersion" + versionDigits) as IDBVersion;

            if (objDb != null)
            {
                retVal = objDb.scriptList();
            }
            return retVal;
        }

        private object GetInstance(string className)
        {
            // Get the type from the assembly
            Type type = Type.GetType(className);

            if (type != null)
            {
                // Create an instance of this type
                return Activator.CreateInstance(type);
            }

            return null;
        }
    }
}

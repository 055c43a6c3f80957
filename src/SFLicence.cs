/*
 * Gates use of the plug-in by comparing the current date with a fixed expiry field, and supplies
 * the version, expiry and error texts that components show.
 */
using System;
using System.Linq;

namespace Swordfish
{
    internal class SFLicence
    {
        DateTime ExpDate = new DateTime(2027, 1, 31);

        internal SFLicence()
        {

        }

        /// <summary>
        /// ExpDate has no time part, so the check fails from the first moment after midnight on the
        /// expiry day; the comparison uses local time.
        /// </summary>
        internal bool CheckLicence()
        {
            DateTime date2 = DateTime.Now;
            if (date2 <= ExpDate)
            {
                return true; //lincence ok
            }
            else
            {
                return false; //licence expired
            }
        }

        public string GetVersion()
        {
            var v = System.Reflection.CustomAttributeExtensions.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>(
                typeof(SFLicence)
                    .Assembly)
                ?.InformationalVersion;
            // Text after '+' in the informational version is dropped, so 'v' shows only the part
            // before it.
            var versionPart = v.Split('+');
            if (versionPart.Length > 1)
            {
                v = versionPart[0];
            }
            return "Exp Date: Jan 31st, 2027" + "\n" + "v" + v;
        }

        public string GetExpDate()
        {
            return ExpDate.ToString("MMMM dd, yyyy");
        }

        public string GetErrorMessage()
        {
            return "Licence expired. Download the lastest free version from www.plugin-downloads.example";
        }
    }
}

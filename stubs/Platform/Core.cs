// Stand-in for the host platform's core entities: only the members PHQServices uses.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obvifen.MMS.Entities.Core
{
    public class ServiceStatus
    {
        public int StatusCode;
        public string StatusMessage;
        public Collection<string> DetailedMessage;
    }

    /// <summary>
    /// Application data attributes that the host fills by code.
    /// </summary>
    public class ApplicationData
    {
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();

        public string GetAttributeValueByCd(string code)
        {
            string value;
            return this.Attributes.TryGetValue(code, out value) ? value : null;
        }
    }
}

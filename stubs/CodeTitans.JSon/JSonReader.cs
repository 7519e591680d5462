// Stand-in for the CodeTitans.JSon package (not served by NuGet): only the members the installer
// calls. The parsing is handed on to the framework's JavaScriptSerializer.
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace CodeTitans.JSon
{
    public interface IJSonReader
    {
        IJSonObject ReadAsJSonObject(string data);
    }

    public interface IJSonObject
    {
        /// <summary>
        /// The member of an object by name; throws when there is none.
        /// </summary>
        IJSonObject this[string name] { get; }

        /// <summary>
        /// The value as text: a string as it is, a number or a bool in its JSON form.
        /// </summary>
        string StringValue { get; }
    }

    public class JSonReader : IJSonReader
    {
        public IJSonObject ReadAsJSonObject(string data)
        {
            return new JSonObject(new JavaScriptSerializer().DeserializeObject(data));
        }

        private class JSonObject : IJSonObject
        {
            private readonly object mValue;

            public JSonObject(object value)
            {
                mValue = value;
            }

            public IJSonObject this[string name]
            {
                get
                {
                    IDictionary<string, object> members = mValue as IDictionary<string, object>;
                    if (members == null || !members.ContainsKey(name))
                    {
                        throw new KeyNotFoundException("No JSON member " + name);
                    }
                    return new JSonObject(members[name]);
                }
            }

            public string StringValue
            {
                get
                {
                    if (mValue is bool)
                    {
                        return (bool)mValue ? "true" : "false";
                    }
                    return Convert.ToString(mValue, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }
}

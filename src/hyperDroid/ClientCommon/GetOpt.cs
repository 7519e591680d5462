using System;
using System.Reflection;

namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// Base of a command line options class: its public fields are the options, by name.
    /// </summary>
    public class GetOpt
    {
        /// <summary>
        /// "-name" sets a bool field to true; "-name value" sets a string field. Arguments that
        /// name no field ("-u", "/in:...") are left for their own readers.
        /// </summary>
        public void Parse(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("-"))
                {
                    continue;
                }
                FieldInfo field = GetType().GetField(args[i].Substring(1), BindingFlags.Public | BindingFlags.Instance);
                if (field == null)
                {
                    continue;
                }
                if (field.FieldType == typeof(bool))
                {
                    field.SetValue(this, true);
                }
                else if (field.FieldType == typeof(string) && i + 1 < args.Length)
                {
                    field.SetValue(this, args[++i]);
                }
            }
        }
    }
}

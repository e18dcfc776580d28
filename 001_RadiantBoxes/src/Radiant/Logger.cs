/*
 * A static facade that forwards every logging call, and the Enabled and IsUnitTest flags, to a
 * swappable ILogger that starts as the in-memory logger. It also flattens detail objects into
 * key-value strings through reflection. Scalars, numbers and sequences become one entry; other
 * objects become one entry per readable public property.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Text;
using System.Collections;
using Radiant.Boxes.Event;
using System.Runtime.CompilerServices;
using System.Linq;

namespace Radiant
{
    public static class Logger
    {
        /// <summary>
        /// LoggerToUse is assigned first because the Enabled and IsUnitTest setters write through
        /// to it.
        /// </summary>
        static Logger()
        {
            LoggerToUse = MemLogger.Instance;
            IsUnitTest = false;
            Enabled = true;
        }

        public static bool Enabled
        {
            get { return LoggerToUse.Enabled; }
            set { LoggerToUse.Enabled = value; }
        }

        public static bool IsUnitTest
        {
            get { return LoggerToUse.IsUnitTest; }
            set { LoggerToUse.IsUnitTest = value; }
        }

        /// <summary>
        /// Replacing this redirects all later calls. The flags live on the logger itself, so a new
        /// logger does not inherit the old logger's settings.
        /// </summary>
        public static ILogger LoggerToUse { get; set; }

        public static IEnumerable<LogEntry> Log { get { return LoggerToUse.Log; } }

        public static void Info(string msg, Object details = null)
        {
            LoggerToUse.Info(msg, details);
        }

        public static void Warning(string msg, Object details = null)
        {
            LoggerToUse.Warning(msg, details);
        }

        public static void Warning(Exception e, Object details = null)
        {
            LoggerToUse.Warning(e, details);
        }

        public static void Warning(Exception e, String msg, Object details = null)
        {
            LoggerToUse.Warning(e, msg, details);
        }

        public static void Error(string msg, Object details = null)
        {
            LoggerToUse.Error(msg, details);
        }

        public static void Error(Exception e, Object details = null)
        {
            LoggerToUse.Error(e, details);
        }

        public static void Error(Exception e, String msg, Object details = null)
        {
            LoggerToUse.Error(e, msg, details);
        }

        /// <summary>
        /// Null gives an empty map. A value that ExtractValue handles becomes one entry keyed by
        /// its type name, for example 5 gives Int32 -&gt; 5. For any other object, each public
        /// property becomes an entry keyed with a TypeName. prefix, except for anonymous types, so
        /// new { Id = 1 } gives Id -&gt; 1.
        /// </summary>
        public static Dictionary<string, string> ExtractDetails(Object details)
        {
            var result = new Dictionary<string, string> ();
            if (details == null) {
                return result;
            }
            var type = details.GetType();
            var value = String.Empty;
            if (!ExtractValue (details, out value)) {
                string prefix = string.Empty;
                // A type counts as anonymous only when it is both compiler-generated and named
                // with AnonymousType.
                bool isCompilerGenerated = type.GetCustomAttributes(typeof(CompilerGeneratedAttribute), false).Any();
                bool isNamedAnonymousType = type.FullName.Contains("AnonymousType");
                bool isAnonymousType = isCompilerGenerated && isNamedAnonymousType;
                if (!isAnonymousType) {
                    prefix = type.Name + ".";
                }
                foreach (var property in type.GetProperties ()) {
                    // The check skips a key that is already present, because Dictionary.Add throws
                    // on a duplicate key.
                    if (result.ContainsKey (prefix + property.Name)) {
                        continue;
                    }
                    // A property whose getter throws, including an indexed property read with no
                    // index, is left out silently.
                    try {
                        var valueObj = property.GetValue (details, null);
                        // A null property value is stored as the text null, which ExtractDetail
                        // then drops.
                        if (valueObj == null) {
                            result.Add (prefix + property.Name, "null");
                        } else if (ExtractValue(valueObj, out value)) {
                            result.Add (prefix + property.Name, value);
                        } else {
                            result.Add (prefix + property.Name, valueObj.ToString ());
                        }
                    } catch (Exception) {
                    }
                }
            } else {
                result.Add (type.Name, value);
            }
            return result;
        }

        /// <summary>
        /// Joins the entries as Key : Value lines, each preceded by a newline, so any non-empty
        /// result starts with a newline.
        /// </summary>
        public static String ExtractDetail(Object obj)
        {
            var logm = new StringBuilder();
            foreach (var kv in ExtractDetails(obj))
            {
                if (!kv.Value.Equals("null"))
                    logm.Append(Environment.NewLine + kv.Key + " : " + kv.Value);
            }
            return logm.ToString();
        }

        /// <summary>
        /// The checks run in order. Text that parses as a double is reformatted through double
        /// formatting first, so the string 007 becomes 7. Strings, enums, booleans and other value
        /// types keep their ToString. Any other sequence is joined. A string is handled before it
        /// could reach the IEnumerable branch.
        /// </summary>
        static bool ExtractValue(Object value, out string parsed)
        {
            parsed = String.Empty;
            if (value == null)
                return false;
            var db = 0.0;
            if (double.TryParse(value.ToString(), out db))
            {
                parsed = db.ToString();
                return true;
            }
            else if (value is String || value is Enum || value is Boolean || value is ValueType)
            {
                parsed = value.ToString();
                return true;
            }
            else if (value is IEnumerable)
            {
                parsed = ExtractList(value as IEnumerable);
                return true;
            }
            return false;
        }

        static string ExtractList(IEnumerable list)
        {
            if (list != null)
            {
                var stringbuilder = new StringBuilder();
                foreach (var obj in list)
                {
                    stringbuilder.Append(obj +  ", ");
                }
                // Each item was followed by ", ". Trim removes the last space and TrimEnd removes
                // the last comma, so a list of 1 and 2 gives "1, 2" and an empty list gives an
                // empty string.
                return stringbuilder.ToString().Trim().TrimEnd(',');
            }
            return String.Empty;
        }
    }
}

/*
 * Defines the event keys used for analytics logging and the name check they all apply. Each
 * EventKey class, with zero to four generic parameters, stores an event name, parallel arrays of
 * parameter names and declared types, a fixed parameter count and a settable MainParamIndex. The
 * constructors take raw names, send each one through EventKeyValidator.Validate, and keep only the
 * corrected name, not the error list. The validator is one lazily created shared instance holding
 * the allowed character set. Its ValidateName returns a Validation that carries the corrected name
 * and a list of messages.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HyperCasual.Analytics
{
    /// <summary>
    /// Key for an event with no parameters. The name and type arrays are empty rather than null,
    /// and only the event name is validated.
    /// </summary>
    public class EventKey : IEventKey
    {
        public EventKey(string eventName)
        {
            MainParamIndex = 0;
            // EventName briefly holds the raw name and is then overwritten with the validated one.
            // For non-null input the validator never returns a null name.
            EventName = eventName;
            ParameterNames = new string[0];
            ParameterTypes = new Type[0];
            // Validate
            var valEvent = EventKeyValidator.Validate(eventName);
            EventName = valEvent.validName;
        }

        public string EventName { get; private set; }

        public int ParameterCount
        {
            get { return 0; }
        }

        public string[] ParameterNames { get; private set; }

        public Type[] ParameterTypes { get; private set; }

        /// <summary>
        /// Marks which parameter counts as the main one. Constructors set it to 0, and callers may
        /// change it afterwards, as DefaultEventKeys does.
        /// </summary>
        public int MainParamIndex
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Key with one parameter of type T. ParameterTypes records typeof(T), so the expected value
    /// type can be read through the key.
    /// </summary>
    public class EventKey<T> : IEventKey
    {
        public EventKey(string eventName, string paramName)
        {
            MainParamIndex = 0;
            EventName = eventName;
            ParameterNames = new string[] { paramName };
            ParameterTypes = new Type[] { typeof(T) };
            // Validate
            var valEvent = EventKeyValidator.Validate(eventName);
            EventName = valEvent.validName;
            // Parameter names are corrected in place inside the array. A null parameter name
            // throws NullReferenceException inside the validator.
            for (var i = 0; i < ParameterNames.Length; i++)
            {
                var valParam = EventKeyValidator.Validate(ParameterNames[i]);
                ParameterNames[i] = valParam.validName;
            }
        }

        public string EventName { get; private set; }

        /// <summary>
        /// A constant for each class, equal to the length of ParameterNames and ParameterTypes.
        /// </summary>
        public int ParameterCount
        {
            get { return 1; }
        }

        public string[] ParameterNames { get; private set; }

        public Type[] ParameterTypes { get; private set; }

        public int MainParamIndex
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Two-parameter key. Entry i of ParameterNames pairs with entry i of ParameterTypes; for
    /// example, EndStageKey pairs the stage name with string and success with bool.
    /// </summary>
    public class EventKey<T, T2> : IEventKey
    {
        public EventKey(string eventName, string paramName1, string paramName2)
        {
            MainParamIndex = 0;
            EventName = eventName;
            ParameterNames = new string[] { paramName1, paramName2 };
            ParameterTypes = new Type[] { typeof(T), typeof(T2) };
            // Validate
            var valEvent = EventKeyValidator.Validate(eventName);
            EventName = valEvent.validName;
            for (var i = 0; i < ParameterNames.Length; i++)
            {
                var valParam = EventKeyValidator.Validate(ParameterNames[i]);
                ParameterNames[i] = valParam.validName;
            }
        }

        public string EventName { get; private set; }

        public int ParameterCount
        {
            get { return 2; }
        }

        public string[] ParameterNames { get; private set; }

        public Type[] ParameterTypes { get; private set; }

        public int MainParamIndex
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Three-parameter variant, built with the same steps as the smaller ones.
    /// </summary>
    public class EventKey<T, T2, T3> : IEventKey
    {
        public EventKey(string eventName, string paramName1, string paramName2, string paramName3)
        {
            MainParamIndex = 0;
            EventName = eventName;
            ParameterNames = new string[] { paramName1, paramName2, paramName3 };
            ParameterTypes = new Type[] { typeof(T), typeof(T2), typeof(T3) };
            // Validate
            var valEvent = EventKeyValidator.Validate(eventName);
            EventName = valEvent.validName;
            for (var i = 0; i < ParameterNames.Length; i++)
            {
                var valParam = EventKeyValidator.Validate(ParameterNames[i]);
                ParameterNames[i] = valParam.validName;
            }
        }

        public string EventName { get; private set; }

        public int ParameterCount
        {
            get { return 3; }
        }

        public string[] ParameterNames { get; private set; }

        public Type[] ParameterTypes { get; private set; }

        public int MainParamIndex
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Four-parameter variant with the same construction steps.
    /// </summary>
    public class EventKey<T, T2, T3, T4> : IEventKey
    {
        public EventKey(string eventName, string paramName1, string paramName2, string paramName3, string paramName4)
        {
            MainParamIndex = 0;
            EventName = eventName;
            ParameterNames = new string[] { paramName1, paramName2, paramName3, paramName4 };
            ParameterTypes = new Type[] { typeof(T), typeof(T2), typeof(T3), typeof(T4) };
            // Validate
            var valEvent = EventKeyValidator.Validate(eventName);
            EventName = valEvent.validName;
            for (var i = 0; i < ParameterNames.Length; i++)
            {
                var valParam = EventKeyValidator.Validate(ParameterNames[i]);
                ParameterNames[i] = valParam.validName;
            }
        }

        public string EventName { get; private set; }

        public int ParameterCount
        {
            get { return 4; }
        }

        public string[] ParameterNames { get; private set; }

        public Type[] ParameterTypes { get; private set; }

        public int MainParamIndex
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Result of one name check: the corrected name plus every problem found. HasError is true once
    /// at least one message has been added, and ToString joins the messages with newlines.
    /// </summary>
    public class Validation
    {
        public bool HasError
        {
            get
            {
                return errors.Count > 0;
            }
        }

        public override string ToString()
        {
            return string.Join("\n", errors.ToArray());
        }

        /// <summary>
        /// ValidateName always sets this before returning. A Validation created any other way has
        /// it null.
        /// </summary>
        public string validName;

        public List<string> errors = new List<string>();

    }

    /// <summary>
    /// Reduces names to letters, digits and underscores, marks reserved prefixes and enforces a
    /// length cap. The private constructor means all use goes through the static methods, which
    /// share one instance.
    /// </summary>
    public class EventKeyValidator
    {
        private static EventKeyValidator instance;
        /// <summary>
        /// A name that starts with one of these prefixes is not rejected; it gets an X in front
        /// instead, so firebase_open becomes Xfirebase_open.
        /// </summary>
        private string[] prohibitedPrefixes = new string[]
        {
            "firebase_",
            "google_",
            "ga_",
            "unity_",
        };

        /// <summary>
        /// These characters become underscores; any other character outside validChars is removed
        /// instead.
        /// </summary>
        private char[] replaceToUnderScore = new char[]
        {
            '.',
            '-',
            '+',
            ' ',
        };

        /// <summary>
        /// Cap on the corrected name. Longer names are cut to this many characters at the end of
        /// ValidateName.
        /// </summary>
        private const int MaxLength = 40;

        private HashSet<char> validChars = new HashSet<char>();

        /// <summary>
        /// Fills validChars with the 52 ASCII letters, ten digits and the underscore, 63 characters
        /// in all, so letters outside ASCII are removed.
        /// </summary>
        private EventKeyValidator()
        {
            for (int i = 0; i < 26; i++)
            {
                char lower = (char)('a' + i);
                char upper = (char)('A' + i);
                validChars.Add(lower);
                validChars.Add(upper);
            }
            var digitsAndUnderscore = "1234567890_";
            foreach (var c in digitsAndUnderscore)
            {
                validChars.Add(c);
            }
        }
        /// <summary>
        /// Creates the shared instance on first use and returns the result without acting on its
        /// errors.
        /// </summary>
        public static Validation Validate(string name)
        {
            if (instance == null)
            {
                instance = new EventKeyValidator();
            }
            var validation = instance.ValidateName(name);

            return validation;
        }

        /// <summary>
        /// Runs exactly the same steps as Validate and returns the same result.
        /// </summary>
        public static Validation ValidateWithoutAssertion(string name)
        {
            if (instance == null)
            {
                instance = new EventKeyValidator();
            }
            var validation = instance.ValidateName(name);
            return validation;
        }

        private Validation ValidateName(string name)
        {
            // Stays null while every character so far is valid, so a fully valid name comes back
            // as the same string with no copy built.
            System.Text.StringBuilder validedChar = null;
            Validation validation = new Validation();
            for (var i = 0; i < name.Length; i++)
            {
                if (replaceToUnderScore.Contains(name[i]))
                {
                    if (validedChar == null)
                    {
                        // On the first bad character, copy the valid prefix before it; after that,
                        // good characters are appended one at a time.
                        validedChar = new System.Text.StringBuilder(name.Substring(0, i));
                    }
                    validedChar.Append('_');
                    validation.errors.Add("Wrong char:" + name[i]);
                    continue;
                }
                // Characters outside the set are dropped. For example, stage-1! becomes stage_1
                // and records two Wrong char messages.
                if (!validChars.Contains(name[i]))
                {
                    if (validedChar == null)
                    {
                        validedChar = new System.Text.StringBuilder(name.Substring(0, i));
                    }
                    validation.errors.Add("Wrong char:" + name[i]);
                    continue;
                }
                if (validedChar != null)
                {
                    validedChar.Append(name[i]);
                }
            }

            if (validedChar != null)
            {
                validation.validName = validedChar.ToString();
            }
            else
            {
                validation.validName = name;
            }

            // Runs after character cleanup, so firebase.x first becomes firebase_x and then gets
            // the X. The check is case sensitive, and once X is prepended no later prefix can
            // match.
            foreach (var prefix in prohibitedPrefixes)
            {
                if (validation.validName.StartsWith(prefix))
                {
                    validation.validName = "X" + validation.validName;
                    validation.errors.Add("Invalid prefix:" + prefix);
                }
            }
            
            // Empty covers both an empty input and one whose characters were all removed, so !!!
            // becomes Invalid. The cap is applied last, so an X added for a prefix counts toward
            // the 40 characters.
            if (validation.validName.Length == 0)
            {
                validation.validName = "Invalid";
                validation.errors.Add("Name is empty");
            }
            else if (validation.validName.Length > MaxLength)
            {
                validation.validName = validation.validName.Substring(0, MaxLength);
                validation.errors.Add("Name is too long");
            }

            return validation;
        }
    }
}

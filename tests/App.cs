using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host;

namespace Tests
{
    /// <summary>
    /// Starts the app as a new process would: the app's statics back to the values they had when the tests
    /// loaded, the store unpaid, then the host's Shell on a data folder (a new one unless given).
    /// </summary>
    public static class App
    {
        static readonly List<KeyValuePair<FieldInfo, object>> firstValues = new List<KeyValuePair<FieldInfo, object>>();

        [ModuleInitializer]
        internal static void KeepFirstValues()
        {
            foreach (Type type in typeof(MainManager).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        firstValues.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
                    }
                }
            }
        }

        public static void Reset()
        {
            foreach (KeyValuePair<FieldInfo, object> first in firstValues)
            {
                first.Key.SetValue(null, first.Value);
            }
            Billing.Store.SetPaidForTest(false);
        }

        /// <summary>The store answers paid by the test's own call; the user buys the paid features, then turns auto-save on.</summary>
        public static void BuyAndTurnOnAutoSave(Shell shell)
        {
            Billing.Store.SetPaidForTest(true);
            shell.Tap("MoreBtn");
            shell.Tap("高级功能");
            shell.Tap("MoreBtn");
            shell.Tap("自动保存");
        }

        public static Shell Start(string folder = null)
        {
            Reset();
            return new Shell(folder ?? Path.Combine(Path.GetTempPath(), "survey-" + Guid.NewGuid().ToString("N")));
        }
    }
}

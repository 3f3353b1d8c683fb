// Scene 0 picks the language and loads the login scene; every data table and the texts load.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Starts with FR saved as the language, then waits for the login level before checking the
        /// data tables and the login screen.
        /// </summary>
        [Fact]
        public void SavedLanguageIsUsedAndLoginLoadsWithEveryTable()
        {
            Harness.Start(prefs: new Dictionary<string, string> { { GameSetting.LANG, "FR" } });
            Assert.True(Harness.RunUntil(() => Application.loadedLevelName == "login"));
            Assert.Equal("FR", Localization.language);
            // Each public static field of a generic type must hold at least one row. A null field
            // fails too, because the lifted comparison null > 0 is false. Fields of non-generic
            // types are skipped.
            foreach (FieldInfo f in typeof(SampleFactory).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (f.FieldType.IsGenericType)
                    Assert.True(((ICollection)f.GetValue(null))?.Count > 0, f.Name + " has no rows");
            }
            Assert.NotNull(Object.FindObjectOfType<LoginScreen_View>());
        }

        [Fact]
        public void EmptySavedLanguageFallsBackToSystemArabicAndLoadsLoginC()
        {
            // The saved language is empty, so the host's system language decides: Arabic gives
            // language AR and the loginC level instead of login.
            Host.Settings s = Harness.NewSettings();
            s.systemLanguage = "Arabic";
            Harness.Start(s, new Dictionary<string, string> { { GameSetting.LANG, "" } });
            Assert.True(Harness.RunUntil(() => Application.loadedLevelName == "loginC"));
            Assert.Equal("AR", Localization.language);
        }
    }
}

/*
 * Reads translated strings from Resource/Localize.ini under the base directory, in the section
 * named by the language number (1 gives [1]); InitilizeLanguage must run before GetString.
 */
using SharpConfig;
using System;
using System.IO;

namespace DomainArchive.Localizes
{
    public class LocalizeProvider : ILocalizeProvider
    {
        private Section _strings;

        public void InitilizeLanguage(int lan)
        {
            var cfg = Configuration.LoadFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resource/Localize.ini"));
            this._strings = cfg[lan.ToString()];
        }

        public string GetString(string name)
        {
            var value = this._strings[name].StringValue;
            // An empty or absent value falls back to the key itself.
            return string.IsNullOrEmpty(value) ? name : value;
        }
    }
}

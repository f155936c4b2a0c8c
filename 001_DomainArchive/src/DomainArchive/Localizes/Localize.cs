/*
 * Passes every lookup to the provider. Some overloads first build the key from an int or bool
 * value, and others fill format placeholders from arguments.
 */
using System;

namespace DomainArchive.Localizes
{
    public class Localize : ILocalize
    {
        private ILocalizeProvider _provider;

        public Localize(ILocalizeProvider provider)
        {
            _provider = provider;
        }

        public void InitilizeLanguage(int lan)
        {
            _provider.InitilizeLanguage(lan);
        }

        public string GetString(string name)
        {
            return _provider.GetString(name);
        }

        public string GetString(string name, int value)
        {
            // Appends the number to the key, e.g. DEVICE_STATE_ with 2 becomes DEVICE_STATE_2.
            var nameKey = name + value.ToString();
            return _provider.GetString(nameKey);
        }

        public string GetString(string name, bool value)
        {
            // A bool prints as "True" or "False" and is upper-cased, so key X with true becomes
            // XTRUE.
            var nameKey = name + value.ToString().ToUpper();
            return _provider.GetString(nameKey);
        }
        public string GetFormatString(string name, Exception value)
        {
            // The exception's Message fills placeholder {0} of the looked-up text.
            return string.Format(_provider.GetString(name), value.Message);
        }

        public string GetFormatString(string name, params string[] values)
        {
            return string.Format(_provider.GetString(name), values);
        }
    }
}

/*
 * Looks up localized text by key, with overloads that build keys from int or bool values or format
 * the result.
 */
using System;

namespace DomainArchive.Localizes
{
    public interface ILocalize
    {
        string GetString(string name);

        string GetString(string name, int value);

        string GetString(string name, bool value);

        string GetFormatString(string name, Exception value);

        string GetFormatString(string name, params string[] values);

        void InitilizeLanguage(int lan);
    }
}

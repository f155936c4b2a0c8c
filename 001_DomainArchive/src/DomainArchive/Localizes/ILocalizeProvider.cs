/*
 * Source of localized strings that can be switched to another language number.
 */
namespace DomainArchive.Localizes
{
    public interface ILocalizeProvider
    {
        string GetString(string name);

        void InitilizeLanguage(int lan);
    }
}

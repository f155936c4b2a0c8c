/*
 * Saves single user settings, updating both the in-memory configuration and its file.
 */
namespace DomainArchive.Configurations
{
    public interface IUserCfgService
    {
        bool Save<T>(string key, T value);

        bool Save(string section, string key, string value);

        bool Save(string section, string key, int value);
    }
}

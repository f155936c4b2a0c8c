/*
 * Changes one property of the shared user configuration and saves it to the SharpConfig file at
 * CfgFilePath. Each overload first sets the in-memory property by reflection. It then loads the
 * whole file, updates the key in the fixed section "UserCfg" and writes the file back, so every
 * call costs a full read and write. Any other section name throws ArgumentException before
 * anything changes.
 */
using SharpConfig;
using System;

namespace DomainArchive.Configurations
{
    public class UserCfgService : IUserCfgService
    {
        private IUserCfg _userCfg;

        public UserCfgService(IUserCfg userCfg)
        {
            this._userCfg = userCfg;
        }

        public bool Save(string section, string key, string value)
        {
            if (section != "UserCfg")
            {
                throw new ArgumentException(string.Format("{0} is invalid", nameof(section)));
            }

            // The key must name a public property of the configuration's runtime type. An unknown
            // key makes GetProperty return null and the call throw, and a value of the wrong type
            // makes SetValue throw. Memory is updated before the file is read, so a failed file
            // load leaves the new value in memory only.
            _userCfg.GetType().GetProperty(key).SetValue(_userCfg, value);

            Configuration cfg = Configuration.LoadFromFile(_userCfg.CfgFilePath);
            cfg[section][key].StringValue = value;
            cfg.SaveToFile(_userCfg.CfgFilePath);

            return true;
        }

        public bool Save(string section, string key, int value)
        {
            if (section != "UserCfg")
            {
                throw new ArgumentException(string.Format("{0} is invalid", nameof(section)));
            }

            _userCfg.GetType().GetProperty(key).SetValue(_userCfg, value);

            Configuration cfg = Configuration.LoadFromFile(_userCfg.CfgFilePath);
            cfg[section][key].IntValue = value;
            cfg.SaveToFile(_userCfg.CfgFilePath);

            return true;
        }

        /// <summary>
        /// Public entry point for typed values, always targeting the UserCfg section.
        /// </summary>
        public bool Save<T>(string key, T value)
        {
            return this.Save<T>("UserCfg", key, value);
        }

        private bool Save<T>(string section, string key, T value)
        {
            if (section != "UserCfg")
            {
                throw new ArgumentException(string.Format("{0} is invalid", nameof(section)));
            }

            _userCfg.GetType().GetProperty(key).SetValue(_userCfg, value);

            Configuration cfg = Configuration.LoadFromFile(_userCfg.CfgFilePath);
            // The runtime type picks the SharpConfig setter, so value must not be null. Only bool,
            // float, int and string are written; any other type sets the property but leaves the
            // file entry unchanged.
            var type = value.GetType();
            if (type == typeof(bool))
            {
                cfg[section][key].BoolValue = (bool)(object)value;
            }
            else if (type == typeof(float))
            {
                cfg[section][key].FloatValue = (float)(object)value;
            }
            else if (type == typeof(int))
            {
                cfg[section][key].IntValue = (int)(object)value;
            }
            else if (type == typeof(string))
            {
                cfg[section][key].StringValue = (string)(object)value;
            }
            cfg.SaveToFile(_userCfg.CfgFilePath);

            return true;
        }
    }
}

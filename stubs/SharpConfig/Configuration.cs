// Stand-in for SharpConfig, which no package registry here serves: only the members that DomainArchive calls.
// The INI reading and writing is handed on to ini-parser-netstandard; a missing section or key is created on first use.
using IniParser;
using IniParser.Model;
using System.Globalization;
using System.Text;

namespace SharpConfig
{
    public class Configuration
    {
        private static readonly FileIniDataParser _parser = new FileIniDataParser();

        private IniData _data;

        private Configuration(IniData data)
        {
            this._data = data;
        }

        public static Configuration LoadFromFile(string filename)
        {
            return new Configuration(_parser.ReadFile(filename, Encoding.UTF8));
        }

        public Section this[string name]
        {
            get
            {
                this._data.Sections.AddSection(name);
                return new Section(this._data[name]);
            }
        }

        public void SaveToFile(string filename)
        {
            _parser.WriteFile(filename, this._data, Encoding.UTF8);
        }
    }

    public class Section
    {
        private KeyDataCollection _keys;

        internal Section(KeyDataCollection keys)
        {
            this._keys = keys;
        }

        public Setting this[string name]
        {
            get { return new Setting(this._keys, name); }
        }
    }

    public class Setting
    {
        private KeyDataCollection _keys;
        private string _name;

        internal Setting(KeyDataCollection keys, string name)
        {
            this._keys = keys;
            this._name = name;
        }

        public string StringValue
        {
            get { return this._keys[this._name]; }
            set { this._keys[this._name] = value; }
        }

        /// <summary>
        /// Write-only in this stub, as are BoolValue and FloatValue; in SharpConfig these
        /// properties can also be read, converting the stored string.
        /// </summary>
        public int IntValue
        {
            set { this.StringValue = value.ToString(CultureInfo.InvariantCulture); }
        }

        public bool BoolValue
        {
            set { this.StringValue = value.ToString(); }
        }

        public float FloatValue
        {
            set { this.StringValue = value.ToString(CultureInfo.InvariantCulture); }
        }
    }
}

// Stand-in for the publisher's SDK state model: the data is kept as JSON in the save folder
// (Application.persistentDataPath), read back when the model is made.
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace TabTale
{
    public class StateModel<T> where T : class, new()
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        protected T _data;

        public StateModel()
        {
            string file = FilePath;
            _data = File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file), s_Options) : new T();
        }

        string FilePath { get { return Path.Combine(Application.persistentDataPath, GetType().Name + ".json"); } }

        protected bool Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(_data, s_Options));
            return true;
        }
    }
}

// Stand-in for Sytazo.Configurations.Core: a store kept in a text file, one "key=value" a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sytazo.Configurations.Core
{
    public class FileConfigurationRepo : IConfigurationRepo
    {
        private readonly object _locker = new();
        private Dictionary<string, string>? _values;

        public FileConfigurationRepo(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public string? GetValue(string key)
        {
            lock (_locker)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        public void SetValue(string key, string? value)
        {
            lock (_locker)
            {
                var values = Load();
                if (value is null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value.Replace("\r", string.Empty).Replace("\n", " ");
                }

                var folder = Path.GetDirectoryName(Path.GetFullPath(FileName));
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                File.WriteAllLines(FileName, values.Select(pair => $"{pair.Key}={pair.Value}"));
            }
        }

        public IAppConfigurator CreateAppConfigurator() => new AppConfigurator(this);

        private Dictionary<string, string> Load()
        {
            if (_values is null)
            {
                _values = new Dictionary<string, string>(StringComparer.Ordinal);
                if (File.Exists(FileName))
                {
                    foreach (var line in File.ReadAllLines(FileName))
                    {
                        var index = line.IndexOf('=');
                        if (index > 0)
                        {
                            _values[line[..index]] = line[(index + 1)..];
                        }
                    }
                }
            }

            return _values;
        }

        private sealed class AppConfigurator : IAppConfigurator
        {
            private readonly IConfigurationRepo _repo;

            public AppConfigurator(IConfigurationRepo repo) => _repo = repo;

            public T Of<T>() where T : Configuration, new()
            {
                var configuration = new T();
                configuration.Attach(_repo);
                return configuration;
            }
        }
    }
}

/*
 * Stores each class's keypad client list as one JSON array in a text file under the user's
 * application data folder. Every member goes through GetClassInfos, which rereads the whole file,
 * so nothing is cached between calls. Setup and RemoveClassInfo read the list, change it in memory
 * and write the whole array back.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sytazo.Quiz
{
    public class QuizManagerBase : IQuizManager
    {
        public IList<string> ClassNames
        {
            get { return GetClassInfos().Select(c => c.ClassName).ToList(); }
        }

        public IList<QuizClient> Load(string className)
        {
            // Names match by exact, case-sensitive string equality, and the first match wins if
            // there are duplicates. The returned list comes from a fresh read, so changing it does
            // not change the file until Setup is called.
            var classInfo = GetClassInfos().FirstOrDefault(c => c.ClassName == className);
            if (classInfo == null)
                return new List<QuizClient>();

            return classInfo.Clients;
        }

        public void Setup(string className, IList<QuizClient> clients)
        {
            var classClients = GetClassInfos();

            // An existing entry with the same name is removed and the new one is inserted at index
            // 0, so the most recently saved class comes first in ClassNames. ToList stores a copy
            // rather than the caller's list.
            var classClient = classClients.FirstOrDefault(c => c.ClassName == className);
            if (classClient != null)
                classClients.Remove(classClient);
            classClients.Insert(0, new ClassClientInfo()
            {
                ClassName = className,
                Clients = clients.ToList(),
            });
            if (!Directory.Exists(_userSetupFolder))
            {
                // A failure to create the folder is ignored here. The write below still needs the
                // folder to exist.
                try
                {
                    Directory.CreateDirectory(_userSetupFolder);
                }
                catch (IOException)
                {
                }
            }
            File.WriteAllText(Path.Combine(_userSetupFolder, fileName), JsonConvert.SerializeObject(classClients));
        }

        /// <summary>
        /// A missing file or one that is not valid JSON gives an empty list, so one corrupt file drops
        /// every class on the next save; a file that cannot be read throws.
        /// </summary>
        public IList<ClassClientInfo> GetClassInfos()
        {
            try
            {
                if (!File.Exists(Path.Combine(_userSetupFolder, fileName)))
                {
                    return new List<ClassClientInfo>();
                }
                return JsonConvert.DeserializeObject<IList<ClassClientInfo>>(File.ReadAllText(Path.Combine(_userSetupFolder, fileName)));
            }
            catch (JsonException)
            {
                return new List<ClassClientInfo>();
            }
        }

        public void RemoveClassInfo(string className)
        {
            var classClients = GetClassInfos();
            var classClient = classClients.FirstOrDefault(c => c.ClassName == className);
            if (classClient != null)
                classClients.Remove(classClient);
            File.WriteAllText(Path.Combine(_userSetupFolder, fileName), JsonConvert.SerializeObject(classClients));
        }

        readonly string fileName = "UserSetup.txt";
        readonly string _userSetupFolder = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}/Velsatec/EasiQuizManager";
    }
}

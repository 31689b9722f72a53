// Stand-in for Firebase Instance ID: a random id kept in a file in the data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.InstanceId
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId DefaultInstance { get; } = new FirebaseInstanceId();

        public Task<string> GetIdAsync()
        {
            string path = Path.Combine(Application.persistentDataPath, "firebase_instance_id");
            if (!File.Exists(path))
            {
                File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            }
            return Task.FromResult(File.ReadAllText(path));
        }

        public Task<string> GetTokenAsync()
        {
            return Task.FromResult(GetIdAsync().Result + ":token");
        }
    }
}

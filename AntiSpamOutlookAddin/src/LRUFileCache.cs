/*
 * Keeps up to 100 key-to-file-path entries in recency order and deletes a path's file when its
 * entry is evicted or replaced. A linked list holds the entries most recent first, and a
 * dictionary maps each key to its list node, so lookups, moves to the front and removal of the
 * tail take constant time. All state is static and shared across the add-in. LoadLRUFileCache
 * refills it from cache.txt and SaveLRUFileCache writes it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static GarlaRo.Common.PropertiesUtil;

namespace AntiSpamOutlookAddin
{
    class LRUFileCache
    {

        static LinkedList<KeyValuePair<string, string>> doublyLinkedList = new LinkedList<KeyValuePair<string, string>>();

        static Dictionary<string, LinkedListNode<KeyValuePair<string, string>>> hashMap = new Dictionary<string, LinkedListNode<KeyValuePair<string, string>>>();

        private static int capacity = 100;

        public static string get(string key)
        {
            if (!hashMap.ContainsKey(key))
            {
                return null;
            }
            var foundNode = hashMap[key];
            var pair = foundNode.Value;
            // A missing file gives null but leaves the entry in place, and it is not moved to the
            // front.
            if (!File.Exists(pair.Value))
            {
                return null;
            }
            doublyLinkedList.Remove(foundNode);
            doublyLinkedList.AddFirst(foundNode);
            return pair.Value;
        }

        public static void put(string key, string value)
        {
            try
            {
                var keyValuePair = new KeyValuePair<string, string>(key, value);
                if (!hashMap.ContainsKey(key))
                {
                    // Example: with 100 keys, adding a 101st removes the tail entry and deletes
                    // its file, then puts the new entry first, so the count stays at 100.
                    if (hashMap.Count >= capacity)
                    {
                        var lastNode = doublyLinkedList.Last;
                        var lastKeyValuePair = lastNode.Value;
                        doublyLinkedList.Remove(lastNode);
                        hashMap.Remove(lastKeyValuePair.Key);
                        if (File.Exists(lastKeyValuePair.Value))
                        {
                            File.Delete(lastKeyValuePair.Value);
                        }
                    }

                }
                else
                {
                    var existingNode = hashMap[key];
                    // Putting an existing key deletes the old file, unless the new value is the
                    // same path.
                    if (existingNode.Value.Value != value && File.Exists(existingNode.Value.Value))
                    {
                        File.Delete(existingNode.Value.Value);
                    }
                    doublyLinkedList.Remove(hashMap[key]);
                }
                // AddFirst returns the new node, and the dictionary keeps it so that later calls
                // can move or remove it directly.
                hashMap[key] = doublyLinkedList.AddFirst(keyValuePair);
            }
            catch (Exception e)
            {
                // Failures, such as a file that cannot be deleted, are logged, not thrown.
                GarlaRo.Common.EvdezaMailLogger.WriteException(e);
            }
        }

        public static void LoadLRUFileCache()
        {
            // The file is saved most recent first and each re-added entry becomes the most recent,
            // so entries are re-added from the last line up to keep the saved order.
            var dictionary = GetPropertiesFromFile(Path.Combine(Globals.AntispamAddIn.addinDataDir, "cache.txt"));
            // Loading goes through put, so with more than 100 saved entries the oldest ones are
            // evicted and their files deleted.
            foreach (var entry in dictionary.Reverse())
            {
                put(entry.Key, entry.Value);
            }
        }

        public static void SaveLRUFileCache()
        {
            var filePath = Path.Combine(Globals.AntispamAddIn.addinDataDir, "cache.txt");
            // The dictionary is built from the list front to back, which puts the most recent
            // entry first.
            SavePropertiesToFile(doublyLinkedList.ToDictionary(x => x.Key, x => x.Value), filePath, true);
        }

    }

}

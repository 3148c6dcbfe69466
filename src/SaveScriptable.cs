/*
 * Persists each Skin asset's fields as one JSON file under the persistent data path and restores
 * them. Load walks skinsSave, which is either the inspector list or the list taken by the last
 * Save. It reads or seeds each file, then rewrites lock state from the manager's unlocked count
 * and saves everything back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SaveScriptable : MonoBehaviour
{
    public List<Skin> skinsSave;

    public void SaveUnique(string path, string persisterName, Skin obj){
        // Files are named as index, a space, then skinName, directly under the path, so reordering
        // or renaming skins leaves old files unread.
        string json = JsonUtility.ToJson(obj);
        File.WriteAllText(path + persisterName, json);
    }

    public void Save(SkinManager skinManager)
    {   
        skinsSave = skinManager.skins;
        string path = Application.persistentDataPath + "/";
        for(int i = 0; i < skinsSave.Count; i++) {
            string name = "" + i + " " + skinsSave[i].skinName;
            SaveUnique(path, name, skinsSave[i]);
        }
    }

    public void Load(SkinManager skinManager)
    {   
        string path = Application.persistentDataPath + "/";
        for(int i = 0; i < skinsSave.Count; i++) {
            string name = "" + i + " " + skinsSave[i].skinName;
            if (File.Exists(path + name))
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(path + name), skinsSave[i]);
            }
            else
            {
                Debug.Log("A SKIN NAO EXISTE");
                // Seeding a missing file reads index 1, so at least two skins are needed; slot 0
                // gets locked 2 with visual 0, slot 1 locked 1 with visual 1, others locked 0 with
                // visual 70.
                if(skinsSave[i] == skinsSave[0] || skinsSave[i] == skinsSave[1]) {
                    skinsSave[0].locked = 2;
                    skinsSave[0].visualIndex = 0;
                    skinsSave[1].locked = 1;
                    skinsSave[1].visualIndex = 1;
                } else {
                    skinsSave[i].locked = 0;
                    skinsSave[i].visualIndex = 70;
                }
                SaveUnique(path, name, skinsSave[i]);
            }
        }
        int actualCount = skinManager.unlockedSkinsQuantity;
        
        // This pass overrides whatever was loaded: with unlockedSkinsQuantity 3, indices 0 to 2
        // get locked 2 and visualIndex equal to their index, the rest locked 0 and visual 70.
        for(int i = 0; i < skinsSave.Count; i++) {
            if(i < actualCount) {
                skinsSave[i].locked = 2;
                skinsSave[i].visualIndex = i;
            }
            else {
                skinsSave[i].locked = 0;
                skinsSave[i].visualIndex = 70;
            }
        }
        skinManager.skins = skinsSave;
        // Writing back keeps every file in line with the recomputed state.
        Save(skinManager);
    }
}

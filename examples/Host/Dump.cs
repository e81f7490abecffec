using System.Collections.Generic;
using System.Reflection;
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The end-of-run state: GameData's fields, the PlayerPrefs, the sprite of each active SpriteRenderer/Image and
    // the text of each active Text that holds one.
    public static class Dump
    {
        public static IEnumerable<string> Lines()
        {
            // Only public instance fields are listed; properties and static fields of GameData
            // never appear.
            yield return "== GameData";
            foreach (var f in typeof(GameData).GetFields(BindingFlags.Public | BindingFlags.Instance))
                yield return f.Name + " = " + f.GetValue(GameData.Instance);
            yield return "== PlayerPrefs (" + EngineHost.PersistentDataPath + ")";
            foreach (var kv in PlayerPrefs.Values) yield return kv.Key + " = " + kv.Value;
            yield return "== Sprites and texts";
            // The walk is recursive and fills a list, because an iterator cannot hand its yields
            // to a recursive helper; the list is then yielded in walk order.
            var lines = new List<string>();
            foreach (var r in EngineHost.RootObjects) Sprites(r.transform, r.name, lines);
            foreach (var l in lines) yield return l;
        }

        static void Sprites(Transform t, string path, List<string> into)
        {
            // An inactive object ends the walk for its whole subtree, so children of hidden
            // objects are never listed.
            if (!t.gameObject.activeInHierarchy) return;
            // The Image is consulted only when there is no SpriteRenderer or its sprite is null;
            // an object with both reports the SpriteRenderer's sprite.
            var s = t.GetComponent<SpriteRenderer>()?.sprite ?? t.GetComponent<Image>()?.sprite;
            if (s != null) into.Add(path + ": " + s.name);
            var text = t.GetComponent<Text>();
            // An empty Text is skipped, so only texts that hold something produce a line.
            if (text != null && text.text != "") into.Add(path + ": " + text.text);
            foreach (Transform c in t) Sprites(c, path + "/" + c.name, into);
        }
    }
}

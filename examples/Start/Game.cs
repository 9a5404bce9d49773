// What the host and the tests do with the running game: start it from its first scene as Unity would,
// run its frames until the main menu is shown, and quit it as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public static class Game
    {
        /// <summary>Whether the last start showed the intro cartoon (a first run does).</summary>
        public static bool CartoonShown { get; private set; }

        /// <summary>Loads the first scene and runs frames until the main menu is shown (false if it is not within a minute).</summary>
        public static bool Start(Action<Init.LoadProgress> onProgress = null)
        {
            Load();
            Init.LoadProgress last = (Init.LoadProgress)(-1);
            CartoonShown = false;
            int frames = 0, tapped = 0;
            return PlayerLoop.RunUntil(() =>
            {
                if (MainMenu.instance != null && MainMenu.instance.cartoonInstance != null)
                {
                    CartoonShown = true;
                    // the player taps the screen once on each page, as soon as it is shown (the first once it plays)
                    Transform[] pages = MainMenu.instance.cartoonInstance.pages;
                    bool tap = frames++ > 0 && tapped < pages.Length && Shown(pages[tapped]) && (tapped == 0 || !Shown(pages[tapped - 1]));
                    if (tap) tapped++;
                    Input.SetTouches(tap ? new[] { new Touch { fingerId = 0, phase = TouchPhase.Began } } : null);
                }
                if (Init.instance != null && Init.instance.currentProgress != last)
                {
                    last = Init.instance.currentProgress;
                    onProgress?.Invoke(last);
                }
                return MenuShown();
            }, 3000);
        }

        static bool Shown(Transform page) { return page.GetComponentInChildren<MeshRenderer>().enabled; }

        /// <summary>Loads the first scene as a new process of the game would: the game's static fields at their first values,
        /// and nothing left of a game started before.</summary>
        public static Init Load()
        {
            FreshStatics();
            // what a game started before in this process left behind ends with it, as at the end of a process:
            // a database job's finalizer runs it on the open database, and none is open yet (the engine's loop
            // lets go of the old game's objects first, so that none keeps its jobs for a later collection)
            PlayerLoop.Reset();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return Scenes.LoadFirstScene();
        }

        /// <summary>The start is over: Init is gone, the database is loaded and a menu screen other than the cartoon is shown.</summary>
        public static bool MenuShown()
        {
            return Init.instance == null && DatabaseEscape.instance != null && DatabaseEscape.instance.databaseIsLoaded
                && ProgressPanelsV2.instance != null && MainMenu.instance.hide.activeSelf && MainMenu.instance.cartoonInstance == null
                && ProgressPanelsV2.instance.currentMenuScreen != ProgressPanelsV2.MenuScreen.Cartoon;
        }

        // A start is a new process for the game: its static fields (singletons, the last level played,
        // events…) begin at their first values, even when one process starts the game again (the tests).
        // The first values are taken once, before the game runs (collections are kept as copies).
        static List<KeyValuePair<FieldInfo, object>> firstStatics;

        public static void TakeFirstStatics()
        {
            if (firstStatics != null) return;
            firstStatics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Type t in typeof(MainMenu).Assembly.GetTypes())
                if (!t.ContainsGenericParameters)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral) firstStatics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
        }

        static void FreshStatics()
        {
            TakeFirstStatics();
            foreach (KeyValuePair<FieldInfo, object> first in firstStatics)
            {
                object value = Copy(first.Value);
                if (!first.Key.IsInitOnly) first.Key.SetValue(null, value);
                else if (first.Key.GetValue(null) is IList list && value is IList items && !list.IsFixedSize)
                {
                    list.Clear();
                    foreach (object item in items) list.Add(item);
                }
                else if (first.Key.GetValue(null) is IDictionary dict && value is IDictionary entries)
                {
                    dict.Clear();
                    foreach (DictionaryEntry e in entries) dict.Add(e.Key, e.Value);
                }
            }
        }

        static object Copy(object value)
        {
            if (value is Array a) return a.Clone();
            if (value is ICollection && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
            return value;
        }

        /// <summary>Quits as Unity does: OnApplicationQuit is sent (the database thread ends) and every object is destroyed.</summary>
        public static void Quit()
        {
            Application.Quit();
            PlayerLoop.Run(1);
        }
    }
}

// The host: does the engine's part for the game's scripts on the engine's stand-in. It loads the
// scene as the editor would have set it up, registers blank placeholder prefabs, runs the frames and
// passes on the player's presses. No game logic lives here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Host
{
    public const int ArraySize = 5;

    // Builds the scene: one GameObject per scene script, BKMain first, and the camera; then the
    // prefabs the scripts and the tables load. Awake runs when loading ends, in that order.
    public static void LoadScene()
    {
        AudioMixer mixer = new AudioMixer("Master", "BGM", "Effect");

        Engine.BeginSceneLoad();

        new GameObject("BKMain").AddComponent<BKMain>();
        new GameObject("BKTable").AddComponent<BKTable>();
        new GameObject("BKUserData").AddComponent<BKUserData>();
        GameObject uiObject = new GameObject("BKUIManager");
        SetUI(uiObject.AddComponent<BKUIManager>());
        uiObject.AddComponent<BKUIHandler>();
        BKAudioManager audio = new GameObject("BKAudioManager").AddComponent<BKAudioManager>();
        audio._bgmClip = Clips((int)BKBGMCode.BKBGMCode_Count);
        audio._uiClip = Clips((int)BKUIAudioCode.BKUIAudioCode_Count);
        audio._envClip = Clips((int)BKEnvAudioCode.BKEnvAudioCode_Count);
        audio._masterMixer = mixer;
        new GameObject("BKLog").AddComponent<BKLog>();
        new GameObject("BKUnityIAPHelper").AddComponent<BKUnityIAPHelper>();
        new GameObject("BKNetworkManager").AddComponent<BKNetworkManager>();
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        camera.transform.position = new Vector3(0f, 10f, 0f);

        for (int i = 1; i <= 4; i++)
        {
            GameObject defender = Prefab("GameObject/Defender/Defender_" + i, "Defender", 100);
            BKDefender script = defender.AddComponent<BKDefender>();
            script._audioClip = Clips(3);
            script._masterMixer = mixer;
            script._aniTexture = Frames(100);
            defender.AddComponent<BKCollisionDefender>();
        }
        GameObject weapon = Prefab("GameObject/Defender/Weapon_Melee", "Weapon", 0);
        weapon.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        weapon.GetComponent<BoxCollider>().size = new Vector3(60f, 100f, 100f);
        weapon.AddComponent<BKCollisionWeapon>();
        GameObject projectile = Prefab("GameObject/Defender/Projectile", "Projectile", 0);
        projectile.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        projectile.AddComponent<BKProjectile>();
        projectile.AddComponent<BKCollisionProjectile>();
        GameObject distance = Prefab("GameObject/Defender/AttackDistance", "AttackDistance", 0);
        distance.GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
        distance.AddComponent<BKCollisionAttackDistance>();

        foreach (string alien in new string[] { "Squid", "Drill", "Eyefour", "Suman", "Gunner", "Fist" })
        {
            GameObject foe = Prefab("GameObject/Alien/Alien_" + alien, "Foe", 20);
            foe.AddComponent<Rigidbody>().useGravity = false;
            BKFoe script = foe.AddComponent<BKFoe>();
            script._audioClip = Clips(3);
            script._masterMixer = mixer;
            script._aniTexture = Frames(20);
        }
        GameObject health = Prefab("GameObject/Misc/HealthPack", "Health", 0);
        health.AddComponent<BKHealth>()._aniTexture = Frames(5);
        GameObject coin = Prefab("GameObject/Misc/CoinPack", "Coin", 0);
        coin.AddComponent<BKCoin>()._aniTexture = Frames(5);
        foreach (string color in new string[] { "Red", "Blue", "Green" })
        {
            GameObject background = new GameObject("Background_" + color);
            background.AddComponent<BKBackground>()._elementMat = new Material();
            Engine.RegisterPrefab("GameObject/Background/Background_" + color, background);
        }

        Engine.EndSceneLoad();
    }

    // A blank placeholder with a renderer and a box collider; frames_ > 0 also gives it a material.
    static GameObject Prefab(string path_, string tag_, int frames_)
    {
        GameObject go = new GameObject(path_.Substring(path_.LastIndexOf('/') + 1));
        go.tag = tag_;
        go.AddComponent<Renderer>().material = new Material();
        go.AddComponent<BoxCollider>();
        Engine.RegisterPrefab(path_, go);
        return go;
    }

    // Blank animation frames, each its own texture; every fifth slot is empty, where the animation
    // code loops or stops.
    static Texture[] Frames(int count_)
    {
        Texture[] frames = new Texture[count_];
        for (int i = 0; i < count_; i++)
            frames[i] = (i % 5 == 4) ? null : new Texture2D(1, 1);
        return frames;
    }

    static AudioClip[] Clips(int count_)
    {
        AudioClip[] clips = new AudioClip[count_];
        for (int i = 0; i < count_; i++)
            clips[i] = new AudioClip();
        return clips;
    }

    // Every public field of BKUIManager gets a fresh object or component, five of each in arrays.
    static void SetUI(BKUIManager ui_)
    {
        foreach (FieldInfo field in typeof(BKUIManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), ArraySize);
                for (int i = 0; i < ArraySize; i++)
                    array.SetValue(Make(type.GetElementType(), field.Name + "[" + i + "]"), i);
                field.SetValue(ui_, array);
            }
            else
                field.SetValue(ui_, Make(type, field.Name));
        }

        ui_._uiRoot.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080f, 1920f);
        ui_._mainPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, 840f);
        ui_._AdsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, 160f);
        ui_._ufo.AddComponent<Renderer>().material = new Material();
        // Each UI object goes under the panel its name starts with, so it shows only with it.
        List<(string, object)> fields = UIFields(ui_).ToList();
        List<(string, object)> panels = fields.Where(f => f.Item1.EndsWith("Panel") && f.Item2 is GameObject).ToList();
        foreach ((string name, object value) in fields)
        {
            (string, object) panel = panels.Where(p => p.Item1 != name && name.Length > p.Item1.Length - 5
                && name.StartsWith(p.Item1.Substring(0, p.Item1.Length - 5)) && char.IsUpper(name[p.Item1.Length - 5]))
                .OrderByDescending(p => p.Item1.Length).FirstOrDefault();
            GameObject go = value as GameObject ?? (value as Component)?.gameObject;
            if (panel.Item2 != null && go != null)
                go.transform.SetParent(((GameObject)panel.Item2).transform);
        }
        // The pop-up panels start hidden, as the scene has them.
        foreach (GameObject hidden in new GameObject[] { ui_._storePanel, ui_._languagePanel, ui_._guidePanel, ui_._updateNotePanel,
            ui_._creditPanel, ui_._descDefenderPanel, ui_._descItemPanel, ui_._stageHighScorePanel, ui_._ufo })
            hidden.SetActive(false);
        // An item entry: Texts count and coin; Images icon, plug-in, normal and pressed button;
        // Buttons description, select and buy.
        foreach (GameObject item in ui_._itemList)
        {
            Child<Text>(item, "Count");
            Child<Text>(item, "Coin");
            foreach (string name in new string[] { "Icon", "PlugIn", "NormalButton", "PressButton" })
                Child<Image>(item, name);
            foreach (string name in new string[] { "Desc", "Select", "Buy" })
                Child<Button>(item, name);
        }
        // A slot button: Images icon and action.
        foreach (Button slot in ui_._slotButton)
        {
            Child<Image>(slot.gameObject, "Icon");
            Child<Image>(slot.gameObject, "Action");
        }
    }

    static object Make(Type type_, string name_)
    {
        if (type_ == typeof(GameObject))
            return new GameObject(name_);
        if (type_ == typeof(Texture))
            return new Texture2D(1, 1);
        if (type_ == typeof(Font))
            return new Font();
        MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type_);
        return add.Invoke(new GameObject(name_), null);
    }

    static T Child<T>(GameObject parent_, string name_) where T : Component
    {
        GameObject go = new GameObject(name_);
        go.transform.SetParent(parent_.transform);
        return go.AddComponent<T>();
    }

    public static void RunFrames(int count_)
    {
        for (int i = 0; i < count_; i++)
            Engine.RunFrame();
    }

    // Runs frames for the given game time (50 frames a second); calls show_ whenever the shown
    // panels change.
    public static void Wait(float seconds_, Action<string> show_ = null)
    {
        string panels = Panels();
        for (int i = 0; i < (int)Math.Round(seconds_ / 0.02f); i++)
        {
            Engine.RunFrame();
            if (show_ != null && Panels() != panels)
            {
                panels = Panels();
                show_(Screen());
            }
        }
    }

    // A swipe on the screen: pressed at one point in one frame, released at another in the next.
    public static void Drag(float x0_, float y0_, float x1_, float y1_)
    {
        Engine.SetMouse(true, false, new Vector3(x0_, y0_, 0f));
        Engine.RunFrame();
        Engine.SetMouse(false, true, new Vector3(x1_, y1_, 0f));
        Engine.RunFrame();
    }

    // What a button press calls: a BKUIHandler method, with its argument if it takes one.
    public static void Press(string method_, string argument_ = null)
    {
        BKUIHandler handler = UnityEngine.Object.FindObjectOfType<BKUIHandler>();
        MethodInfo method = typeof(BKUIHandler).GetMethod(method_);
        if (method == null)
            throw new ArgumentException("no such button: " + method_);
        ParameterInfo[] parameters = method.GetParameters();
        object[] arguments = new object[parameters.Length];
        if (parameters.Length > 0)
            arguments[0] = Convert.ChangeType(argument_ ?? string.Empty, parameters[0].ParameterType, CultureInfo.InvariantCulture);
        method.Invoke(handler, arguments);
        Engine.RunFrame();
    }

    // One typed line: a button method and its argument, "drag X0 Y0 X1 Y1" or "wait SECONDS".
    public static void Execute(string line_, Action<string> show_ = null)
    {
        string[] words = line_.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        string rest = words.Length > 1 ? words[1] : null;
        if (words[0] == "wait")
            Wait(float.Parse(rest, CultureInfo.InvariantCulture), show_);
        else if (words[0] == "drag")
        {
            float[] p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            Drag(p[0], p[1], p[2], p[3]);
        }
        else
            Press(words[0], rest);
    }

    static IEnumerable<(string, object)> UIFields(BKUIManager ui_ = null)
    {
        BKUIManager ui = ui_ ?? UnityEngine.Object.FindObjectOfType<BKUIManager>();
        foreach (FieldInfo field in typeof(BKUIManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = field.GetValue(ui);
            if (value is Array array)
                for (int i = 0; i < array.Length; i++)
                    yield return (field.Name + "[" + i + "]", array.GetValue(i));
            else
                yield return (field.Name, value);
        }
    }

    // The panels shown: the scene's UI panels that are active.
    public static string Panels()
    {
        return string.Join(" ", UIFields().Where(f => f.Item1.Contains("Panel") && f.Item2 is GameObject go && go.activeInHierarchy).Select(f => f.Item1));
    }

    // What the screen shows: the panels, and the texts that are shown and not empty.
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder("panels: " + Panels() + "\n");
        foreach ((string name, object value) in UIFields())
        {
            if (value is Text text && text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text))
                screen.Append("  " + name + ": " + text.text.Trim().Replace("\n", " / ") + "\n");
        }
        return screen.ToString();
    }
}

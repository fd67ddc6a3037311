// The main scene, built in code as the scene file would have it: what the game finds by name, by
// parent or on the same object is built explicitly with its inspector values; one generic pass then
// fills every other null serialized reference with a placeholder, and one gives every button handler
// a UIButton.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Play
{
    public static class Scene
    {
        static readonly Assembly Game = typeof(DmRefs).Assembly;

        // Collection sizes the code indexes ("Type.field size"); the filler puts a placeholder in each slot.
        static readonly Dictionary<string, int> Sizes = (
            "DmAvatarInventoryData.underwearSheets 16,DmAvatarInventoryData.putonSheets1 16,DmAvatarInventoryData.putonSheets2 16," +
            "DmAvatarInventoryData.putonSheets3 16,DmAvatarInventoryData.clothes 4,DmActivitySelectChars.charInfoLabels 5," +
            "DmActivitySelectSpot.selectedPopups 3,DmActivitySelectSpot.spotStates 3,DmActivityLobby.machineNumberSprites 4," +
            "DmActivityLobby.machineNumberSources 10,DmActivityLobby.today 5,DmActivityLobby.yesterday 5," +
            "DmJackpotDisplay.numberSprites 15,DmJackpotDisplay.numberSources 10,DmJackpotDisplay.commaSprites 4," +
            "DmActivityInGame.symbolSprites 10,DmActivityInGame.eventWinsSprites 10,DmActivityInGame.machineIcons 3," +
            "DmActivityInGame.machineButtonLabels0 3,DmActivityInGame.machineButtonLabels1 3,DmActivityInGame.audioBg 3," +
            "DmActivityStore.clothSprites 3,DmActivityStore.priceLabels 3,DmActivityStore.tabContents 3,DmPopupBetSettings.betTexts 3," +
            "DmPopupGift.inputFields 3,DmPopupIAP.tabContents 2,DmPopupIAPAll.tabContents 2,DmGameModuleUI.spinButtons 2," +
            "DmGameModuleUI.autoButtons 2,DmGameModuleUI.giftButtons 2,DmGameModuleUI.eventTable1 4,DmGameModuleUI.eventTable2 4," +
            "DmGameModuleUI.eventTable3 4,DmGameModuleUI.eventWinTable 3,DmSpinPointMgr.spinPoints 6,DmSlotWins.dmWinLines 3," +
            "DmSlotWins.symbolFXContainers 10,DmSlotWins.fullWins 10,DmSlotWins.symbolx3Audio 10,DmSlotWins.symbolx4Audio 10," +
            "DmSlotDeligate.winBarrels 5,DmEventLightning.lightingsByReel 4,DmEventGoldfishes.hitFishes 4,DmEventGoldfishes.explosions 4," +
            "DmEventCopter.copterAFires 2,DmEventCopter.copterBFires 2,DmEventCopter.secondFires 2,DmSymptomCrab.randomXPos 4," +
            "DmSymptomGoldCarp.randomXPos 4,DmFishingBonus.numberSprites 5,DmFishingBonus.numberSources 10,DmSlotGame.reelBacks 4"
        ).Split(',').Select(s => s.Split(' ')).ToDictionary(p => p[0], p => int.Parse(p[1]));

        // Left as they are: the code creates or looks these up itself, or a placeholder would mislead it.
        static readonly HashSet<string> NoFill = new HashSet<string> {
            "DmAppMgr.machineStats", "DmGameMgr.m_WinCamera", "DmMachine.activeForm", "DmWinScoreDisplay.moduleUI" };

        static readonly string[] OtherHandlers = { "InitFacebook", "SetTabIAP", "SetTabCoupon", "SubmitCouponCode" };

        static Texture2D s_Blank;

        public static void Build(string serverUrl)
        {
            PlayerPrefs.SetString("bundleUrl", serverUrl);
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.CreateScene("calvetix"));
            s_Blank = new Texture2D(4, 4);
            Engine.BeginLoad();
            try
            {
                BuildObjects();
                FillReferences();
                AddButtons();
                foreach (var audio in All<AudioSource>()) if (audio.clip == null) audio.clip = Clip(audio.name);
            }
            finally { Engine.EndLoad(); }
        }

        static void BuildObjects()
        {
            // DmGameMgr before DmAppMgr: its Start activates the modules, DmAppMgr's hides them again.
            var managers = Obj("Managers");
            var gameMgr = managers.AddComponent<DmGameMgr>();
            // No module on screen yet (NONE_MODULE_INDEX).
            typeof(DmGameMgr).GetField("currentModuleIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gameMgr, -1);
            var appMgr = managers.AddComponent<DmAppMgr>();
            var refs = managers.AddComponent<DmRefs>();
            var activityMgr = managers.AddComponent<JActivityMgr>();
            managers.AddComponent<JEventMgr>();
            managers.AddComponent<GD>().m_OnlineGame = true;
            managers.AddComponent<DmAlphaManager>();
            appMgr.normalProcess = true;
            appMgr.userInfo = refs.userInfo = managers.AddComponent<DmUserInfo>();
            appMgr.femaleAvatars = Range(8, i => new DmAvatarInventoryData { priceClothes = new List<int> { 0, 1000, 2000, 3000 } });

            var web = Obj("PPP_WebProc");
            var webProc = web.AddComponent<WebProc>();
            foreach (var t in Game.GetTypes().Where(t => t.Name.StartsWith("www_") && t.IsSubclassOf(typeof(MonoBehaviour)))) web.AddComponent(t);
            typeof(WebProc).GetField("URL_SERVER", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(webProc, new[] { "", "", "" });

            var error = Obj("ErrorControl");
            error.AddComponent<ErrorControl>().m_NetworkNotConnected = Obj("NetworkNotConnected", error.transform, false).transform;

            var ui = Obj("UI Root").transform;
            activityMgr.popupBase = Obj("PopupBase", ui);
            refs.gameUI = Obj("GameUI", ui);
            var intro = refs.introActivity = Activity<DmActivityIntro>(ui, "Intro", false, true);
            intro.m_AutoNext = true;
            intro.m_NextTimePos = 2;
            refs.loginActivity = Activity<DmActivityLogin>(ui, "Login");

            var chars = refs.selectCharsActivity = Activity<DmActivitySelectChars>(ui, "SelectChars");
            chars.preview = Child<DmAvatarPreview>(chars.transform, "Preview");
            chars.femaleInfo = Range(8, i => new DmCharInfo { age = 20 + i, job = "Job " + i, bodySize = "M", height = 160 + i, weight = 48 + i });
            chars.scrollDelta = 200;
            refs.selectSpotActivity = Activity<DmActivitySelectSpot>(ui, "SelectSpot");

            var lobby = refs.lobbyActivity = Activity<DmActivityLobby>(ui, "Lobby");
            // The lobby answers Escape itself (log out and quit); the stack does not pop it.
            lobby.backButtonEnabled = false;
            lobby.preview = Child<DmAvatarPreview>(lobby.transform, "Preview");
            lobby.jackpotDisplay = Child<DmJackpotDisplay>(lobby.transform, "Jackpot");
            lobby.scrollView = Child<UIScrollView>(lobby.transform, "ScrollView");
            // Lobby Start moves the items under machineAll; nothing else may ever be its child.
            lobby.machineAll = Obj("MachineAll", lobby.scrollView.transform);
            lobby.machinePages = Range(5, p =>
            {
                var page = Obj("Page " + p, lobby.scrollView.transform);
                for (int j = 0; j < 30; j++)
                {
                    var item = Obj("MachineItem " + j, page.transform);
                    item.transform.localPosition = new Vector3(500 * p + 100 * (j % 5), -100 * (j / 5), 0);
                    Button(item, lobby, "OnClick_SelectMachine");
                    item.AddComponent<UI2DSprite>();
                    item.AddComponent<DmMachine>();
                    item.AddComponent<Animator>();
                }
                return page;
            });
            // Each label's parent is its button: the lobby shows or hides the parent.
            lobby.myMachineLabels = Range(3, i => Child<UILabel>(Button(Obj("MyMachine" + i, lobby.transform), lobby, "OnClick_MyMachine" + i).transform, "Label"));

            var inGame = refs.inGameActivity = Activity<DmActivityInGame>(ui, "InGame");
            inGame.quitMachinePopup = Activity<DmPopupQuitMachine>(inGame.transform, "PopupQuitMachine", true);
            inGame.jackpotDisplay = Child<DmJackpotDisplay>(inGame.transform, "Jackpot");
            inGame.paytable = Child<DmPaytableRoller>(inGame.transform, "Paytable").gameObject;
            inGame.machineButtons = Range(3, i => Button(Obj("Machine" + i, inGame.transform), inGame, "OnClick_Machine" + i).gameObject);
            gameMgr.gameModuleUIs = Range(3, i =>
            {
                var moduleUI = Child<DmGameModuleUI>(inGame.transform, "ModuleUI " + i);
                moduleUI.giftFishInfo = Child<UILabel>(moduleUI.transform, "GiftFishInfo").gameObject;
                // The win counter writes the module's own gift label.
                moduleUI.GetComponent<DmWinScoreDisplay>().giftText = moduleUI.giftMoneyText = Child<UILabel>(moduleUI.transform, "giftMoneyText");
                return moduleUI;
            }).ToArray();

            refs.devTestActivity = Activity<DmActivityDevTest>(ui, "DevTest", true);
            var store = refs.storeActivity = Activity<DmActivityStore>(ui, "Store", true);
            store.preview = Child<DmAvatarPreview>(store.transform, "Preview");
            store.preview.maxXWeight = 1.8f;
            var profile = refs.profileActivity = Activity<DmActProfile>(ui, "Profile");
            profile.preview = Child<DmAvatarPreview>(profile.transform, "Preview");
            profile.avatarListContainer = Child<UIGrid>(profile.transform, "AvatarList");

            refs.iapAllPopup = Activity<DmPopupIAPAll>(ui, "PopupIAPAll", true);
            var iap = refs.iapPopup = Activity<DmPopupIAP>(ui, "PopupIAP", true);
            iap.femaleCostumeItems = Range(8, a =>
            {
                var items = Obj("Costumes " + a, iap.transform);
                for (int c = 1; c <= 3; c++)
                {
                    var buy = Button(Obj("Buy Costume " + c, items.transform), iap, "OnClick_Purchase").gameObject.AddComponent<DmPurchaseButton>();
                    buy.avatarType = a;
                    buy.costumeType = c;
                }
                return items;
            }).ToArray();
            refs.exchangePopup = Activity<DmPopupExchange>(ui, "PopupExchange", true);
            refs.topUsersPopup = Activity<DmPopupTopUsers>(ui, "PopupTopUsers", true);
            refs.betPopup = Activity<DmPopupBetSettings>(ui, "PopupBet", true);
            refs.betPopup.bets = new List<int> { 1, 10, 100 };
            refs.giftPopup = Activity<DmPopupGift>(ui, "PopupGift", true);
            refs.settingsPopup = Activity<DmPopupSettings>(ui, "PopupSettings", true);
            refs.messagePopup = Activity<DmPopupMessages>(ui, "PopupMessages", true);

            // Templates stay active under an inactive root: some copies are never activated by the code.
            var prefabs = Obj("Prefabs", null, false).transform;
            var bait = Child<DmBait>(prefabs, "Bait");
            bait.gameObject.AddComponent<Rigidbody>();
            bait.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1f);
            var symbols = Range(10, i => Child<JSlotSymbol>(prefabs, "Symbol" + i).gameObject);
            var fishInfos = Range(4, i => Child<DmFishingBonus>(prefabs, "FishInfo" + i).gameObject);
            var listItem = Child<DmAvatarInvenSlot>(prefabs, "AvatarListItem");
            Button(listItem.gameObject, listItem, "OnClick_Select");
            Child<UI2DSprite>(listItem.transform, "PutOn");
            profile.avatarListItemPrefab = listItem.gameObject;

            gameMgr.gameModules = Range(3, n => Module(n, gameMgr.gameModuleUIs[n], symbols, fishInfos, bait.transform)).ToArray();
            for (int n = 0; n < 3; n++) JTools.CreatePool("Fishing" + n);
        }

        // A module root's name ends in its index; the slot is its direct child; the fish swim local
        // paths across the bait's fall, lane A above lane B, with the sea bottom below both.
        static DmGameModule Module(int n, DmGameModuleUI moduleUI, List<GameObject> symbols, List<GameObject> fishInfos, Transform bait)
        {
            var module = Obj("Game Unit " + n, null, false).AddComponent<DmGameModule>();
            module.ui = moduleUI;
            moduleUI.gameModule = module;

            var slotObject = Obj("Slot", module.transform);
            var slot = module.slot = slotObject.AddComponent<JSlot>();
            slotObject.AddComponent<JSlotCompute>();
            slot.slotWins = slotObject.AddComponent<DmSlotWins>();
            slotObject.AddComponent<DmSlotDeligate>();
            slotObject.AddComponent<DmSlotSetup>().currentResult = 4;
            var slotGame = module.slotGame = slotObject.AddComponent<DmSlotGame>();
            slot.symbolPrefabs = new List<GameObject>(symbols);
            for (int r = 0; r < 4; r++) Child<JSlotReel>(slotObject.transform, "Reel" + r);
            var symptoms = Obj("Symptoms", module.transform).transform;
            slotGame.symptoms = new List<DmSymptom> {
                Child<DmSymptomBubbles>(symptoms, "Bubbles", false), Child<DmSymptomGoldfish>(symptoms, "Goldfish", false),
                Child<DmSymptomCrab>(symptoms, "Crab", false), Child<DmSymptomMinnows>(symptoms, "Minnows", false),
                Child<DmSymptomGoldCarp>(symptoms, "GoldCarp", false) };
            module.spinIndicator = Child<DmSpinPointMgr>(module.transform, "SpinPoints");

            var fishing = module.fishingGame = Child<DmFishingGame2>(module.transform, "Fishing");
            fishing.leftXBackground = 1;
            fishing.rightXBackground = -1;
            fishing.fishInfoPrefabs = new List<GameObject>(fishInfos);
            fishing.fishContainer = Obj("FishContainer", fishing.transform).transform;
            fishing.pathAPool = Lane(fishing.fishContainer, "A", new Vector3(-5, 1, 0), new Vector3(5, 1, 0));
            fishing.pathBPool = Lane(fishing.fishContainer, "B", new Vector3(5, -0.5f, 0), new Vector3(-5, -0.5f, 0));
            var launcher = fishing.baitLauncher = Child<DmBaitLauncher>(fishing.transform, "Launcher");
            launcher.transform.localPosition = launcher.left = new Vector3(-2, 3, 0);
            launcher.right = new Vector3(2, 3, 0);
            launcher.baitPrefab = bait;
            var bottom = Child<DmSeaBottom>(fishing.transform, "SeaBottom");
            bottom.transform.localPosition = new Vector3(0, -3, 0);
            var box = bottom.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(14, 1, 1);
            return module;
        }

        // Pools 0..2 spin fish, 3 gift fish, 4..5 lost fish; three spin fish each, so a spin pick always finds a free one.
        // A fish is narrower than the 2-unit spacing of its lane, so a bait may fall between them to the sea bottom.
        static List<FishPool> Lane(Transform container, string lane, Vector3 from, Vector3 to)
        {
            return Range(6, pool => new FishPool { fishInstances = Range(pool < 3 ? 3 : 2, k =>
            {
                var fish = Child<DmFish>(container, "Fish " + lane + pool + "-" + k, false);
                fish.fishType = pool < 3 ? DmFishType.kSpin : pool == 3 ? DmFishType.kGift : DmFishType.kLost;
                fish.transform.localPosition = from;
                fish.gameObject.AddComponent<Animation>();
                var path = fish.gameObject.AddComponent<DOTweenPath>();
                path.wps.Add(to);
                path.duration = 4;
                path.isLocal = true;
                path.onStepComplete.Add(new EventDelegate(fish, "OnPathStepComplete"));
                var box = fish.gameObject.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(0.6f, 0.4f, 1);
                return fish.gameObject;
            }) });
        }

        // As Unity's serializer would have it: [Serializable] objects and listed collections exist,
        // and every null reference of the game's components points at a placeholder.
        static void FillReferences()
        {
            var queue = new Queue<MonoBehaviour>(All<MonoBehaviour>().Where(c => c.GetType().Assembly == Game));
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                Fill(c, c, queue);
            }
        }

        static void Fill(object target, Component owner, Queue<MonoBehaviour> queue)
        {
            for (var t = target.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    string key = t.Name + "." + f.Name;
                    if (NoFill.Contains(key)) continue;
                    var type = f.FieldType;
                    var value = f.GetValue(target);
                    Sizes.TryGetValue(key, out int size);
                    var element = type.IsArray && type.GetArrayRank() == 1 ? type.GetElementType()
                        : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                    if (element != null)
                    {
                        var list = (IList)value;
                        if (list == null || list.Count == 0 && size > 0)
                        {
                            if (size == 0 && !IsSerializable(element) && !typeof(Object).IsAssignableFrom(element)) continue;
                            list = type.IsArray ? Array.CreateInstance(element, size) : (IList)Activator.CreateInstance(type);
                            if (!type.IsArray) for (int i = 0; i < size; i++) list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                            f.SetValue(target, list);
                        }
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (IsNull(list[i])) list[i] = Make(element, f.Name + " " + i, owner, queue);
                            if (list[i] != null && IsSerializable(element)) Fill(list[i], owner, queue);
                        }
                    }
                    else if (typeof(Object).IsAssignableFrom(type))
                    {
                        if (IsNull(value)) f.SetValue(target, Make(type, f.Name, owner, queue));
                    }
                    else if (IsSerializable(type))
                    {
                        if (value == null) f.SetValue(target, value = Make(type, f.Name, owner, queue));
                        if (value != null) Fill(value, owner, queue);
                    }
                }
        }

        static bool IsSerializable(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.Assembly == Game && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsNull(object o) { return o == null || o is Object u && u == null; }

        // A blank asset, an existing game component of that type on the owner or above it, or a
        // child object named after the field; a child carrying one of the game's scripts starts
        // inactive (effects that switch themselves on).
        static object Make(Type type, string name, Component owner, Queue<MonoBehaviour> queue)
        {
            if (type == typeof(Sprite)) { var s = Sprite.Create(s_Blank, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
            if (type == typeof(AudioClip)) return Clip(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4) { name = name };
            if (type == typeof(Material)) return new Material { name = name };
            if (IsSerializable(type)) return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
            if (type == typeof(GameObject)) return Obj(name, owner.transform);
            if (type == typeof(Transform)) return Obj(name, owner.transform).transform;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            bool game = type.Assembly == Game;
            for (var p = owner.transform; p != null; p = game ? p.parent : null)
                if (p.GetComponent(type) is Component found) return found;
            var c = Obj(name, owner.transform, !game).AddComponent(type);
            if (c is DmFxGoldCarpLightning) c.gameObject.AddComponent<AudioSource>();
            if (c is MonoBehaviour mb && game) queue.Enqueue(mb);
            return c;
        }

        static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

        // A child button for every handler not yet wired, named after it without "OnClick_";
        // an int handler gets one button per argument 0..9 ("SelectChar 3").
        static void AddButtons()
        {
            var wired = new HashSet<(Object, string)>(All<UIButton>().SelectMany(b => b.onClick).Select(d => ((Object)d.target, d.methodName)));
            foreach (var c in All<MonoBehaviour>().Where(c => c.GetType().Assembly == Game).ToList())
                foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    var ps = m.GetParameters();
                    if (m.DeclaringType.Assembly != Game || m.ReturnType != typeof(void) || !(m.Name.StartsWith("OnClick_") || OtherHandlers.Contains(m.Name))) continue;
                    if (wired.Contains((c, m.Name)) || ps.Length > 1 || ps.Length == 1 && ps[0].ParameterType != typeof(int)) continue;
                    string name = m.Name.Replace("OnClick_", "");
                    if (ps.Length == 0) Button(Obj(name, c.transform), c, m.Name);
                    else for (int i = 0; i < 10; i++) Button(Obj(name + " " + i, c.transform), c, m.Name, i);
                }
        }

        static IEnumerable<T> All<T>()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<T>(true));
        }

        static List<T> Range<T>(int count, Func<int, T> make) { return Enumerable.Range(0, count).Select(make).ToList(); }

        static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        static T Child<T>(Transform parent, string name, bool active = true) where T : Component
        {
            return Obj(name, parent, active).AddComponent<T>();
        }

        static T Activity<T>(Transform parent, string name, bool popup = false, bool active = false) where T : JActivity
        {
            var a = Child<T>(parent, name, active);
            a.isPopup = popup;
            return a;
        }

        static UIButton Button(GameObject go, MonoBehaviour target, string method, params object[] args)
        {
            var button = go.AddComponent<UIButton>();
            button.onClick.Add(new EventDelegate(target, method, args));
            return button;
        }
    }
}

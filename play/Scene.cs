// The host's part of loading the scene: what the engine would read from the scene file. One object
// for each of the game's scene scripts, the phone's apps under SmartPhone.goAppsParent, the menu
// item templates, prefabs and arrays the scripts read, and the resources the room data names.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using BitBillions;
using brivadex;
using UnityEngine;

namespace Play
{
	public static class Scene
	{
		/// <summary>The scene's scripts, each on its own object, in the order the scene holds them.</summary>
		static readonly Type[] Scripts = {
			typeof (PanelMain), typeof (GameDB), typeof (EraManager), typeof (SoundManager), typeof (PopupWindow),
			typeof (SpeechBubble), typeof (NewsTicker), typeof (Avatar), typeof (TaskSystem), typeof (AchievementSystem),
			typeof (RandomEvent), typeof (EmailRewards), typeof (OfflineRewards), typeof (ServerSettings), typeof (MyIAP),
			typeof (VideoMediation), typeof (AdMoPubManager), typeof (AppNotifications), typeof (MyAnalytics), typeof (MyFlurry),
			typeof (CoinSpawnCollider), typeof (BitcoinDisclaimer), typeof (RandomCardsIcon), typeof (FPSCounter_NGUI),
			typeof (AndroidHelpers), typeof (MySocial), typeof (SmartPhone),
		};

		/// <summary>The engine components the scene keeps beside some of the scripts.</summary>
		static readonly Tuple<Type, Type>[] Beside = {
			Tuple.Create (typeof (AchievementSystem), typeof (BoxCollider)), Tuple.Create (typeof (Avatar), typeof (BoxCollider)),
			Tuple.Create (typeof (EmailRewards), typeof (BoxCollider)), Tuple.Create (typeof (OfflineRewards), typeof (BoxCollider)),
			Tuple.Create (typeof (RandomCardsIcon), typeof (BoxCollider)), Tuple.Create (typeof (FPSCounter_NGUI), typeof (UILabel)),
		};

		/// <summary>The phone's apps, in the order of BBAppSelection: SmartPhone finds an app by its number.</summary>
		static readonly Type[] Apps = {
			typeof (AppUpgrades), typeof (AppInvestments), typeof (AppCasino), typeof (AppStore), typeof (AppSupercharge),
			typeof (AppStoreRoom), typeof (AppStoreChar), typeof (AppStorePets), typeof (AppStoreEvents), typeof (AppFreeStuff),
			typeof (AppGetHyperbits), typeof (AppExchange), typeof (AppAchievements), typeof (AppTasks), typeof (AppTimeTravel),
			typeof (AppReinvest), typeof (AppCloudSave), typeof (AppSocial), typeof (AppMore), typeof (AppSettings),
			typeof (AppStats), typeof (AppHelp), typeof (AppDebug),
		};

		/// <summary>Fields that hold an object carrying one of the game's scripts: owner, field, scripts.</summary>
		static readonly Tuple<Type, string, Type[]>[] Wired = {
			Tuple.Create (typeof (PanelMain), "_BoxParent", new[] { typeof (ShippingBox) }),
			Tuple.Create (typeof (AppAchievements), "_goItemTemplate", new[] { typeof (MenuItemAchieve) }),
			Tuple.Create (typeof (AppCloudSave), "_RestoreMenuItem", new[] { typeof (MenuItemCloudSave) }),
			Tuple.Create (typeof (AppExchange), "goMenuItem", new[] { typeof (MenuItemStoreExchange) }),
			Tuple.Create (typeof (AppFreeStuff), "goMenuItem", new[] { typeof (MenuItemStoreFreeStuff) }),
			Tuple.Create (typeof (AppGetHyperbits), "goMenuItem", new[] { typeof (MenuItemStoreHyperbits) }),
			Tuple.Create (typeof (AppInvestments), "goMenuItem", new[] { typeof (MenuItemInvestments) }),
			Tuple.Create (typeof (AppStoreChar), "goMenuItem", new[] { typeof (MenuItemStoreChar) }),
			Tuple.Create (typeof (AppStoreRoom), "goMenuItem", new[] { typeof (MenuItemStoreRoom) }),
			Tuple.Create (typeof (AppStorePets), "goMenuItem", new[] { typeof (MenuItemUpgrades) }),
			Tuple.Create (typeof (AppStoreEvents), "goMenuItem", new[] { typeof (MenuItemUpgrades) }),
			Tuple.Create (typeof (AppUpgrades), "goMenuItem", new[] { typeof (MenuItemUpgrades) }),
			Tuple.Create (typeof (AppSupercharge), "goMenuItem", new[] { typeof (MenuItemStoreSupercharge) }),
		};

		/// <summary>Sprites the scene keeps in a container of their own, outside the owner's window:
		/// owner, field, and whether the container starts shown.</summary>
		static readonly Tuple<Type, string, bool>[] Contained = {
			Tuple.Create (typeof (TaskSystem), "_sprHandPoint", false),
		};

		/// <summary>Buttons and what a click on them calls, as the scene sets them: owner, the field
		/// of the button, the script with the handler, the handler.</summary>
		static readonly Tuple<Type, string, Type, string>[] Buttons = {
			Tuple.Create (typeof (SmartPhone), "goPhoneButton", typeof (SmartPhone), "OnClick_PhoneButton"),
			Tuple.Create (typeof (TaskSystem), "_tutorialInvestmentsApp", typeof (SmartPhone), "Click_OpenApp_Investments"),
			Tuple.Create (typeof (TaskSystem), "_tutorialUpgradesApp", typeof (SmartPhone), "Click_OpenApp_Upgrades"),
			Tuple.Create (typeof (AppInvestments), "goFVButtonBuy", typeof (AppInvestments), "Click_FullView_Buy"),
			Tuple.Create (typeof (AppInvestments), "goFVButtonUpgrade", typeof (AppInvestments), "Click_FullView_Upgrade"),
			Tuple.Create (typeof (TaskSystem), "_tutorialUpgradesBitminer", typeof (AppUpgrades), "FullView_Show"),
			Tuple.Create (typeof (AppUpgrades), "goFVButtonUpgrade", typeof (AppUpgrades), "Click_Bitminer_Upgrade"),
			Tuple.Create (typeof (AppUpgrades), "goUpgradeButton", typeof (AppUpgrades), "Click_Bitminer_Upgrade"),
			Tuple.Create (typeof (TaskSystem), "_taskComplete", typeof (SmartPhone), "OnClick_TasksLabel"),
			Tuple.Create (typeof (PanelMain), "_LabelTaskStatus", typeof (SmartPhone), "OnClick_TasksLabel"),
			Tuple.Create (typeof (AppTasks), "_SkipButton", typeof (AppTasks), "Click_Skip"),
			Tuple.Create (typeof (PopupWindow), "Button1", typeof (PopupWindow), "Click_Button1"),
			Tuple.Create (typeof (PopupWindow), "Button2", typeof (PopupWindow), "Click_Button2"),
			Tuple.Create (typeof (PopupWindow), "Button3", typeof (PopupWindow), "Click_Button3"),
			Tuple.Create (typeof (PopupWindow), "ButtonX", typeof (PopupWindow), "Click_ButtonX"),
			Tuple.Create (typeof (PopupWindow), "ButtonPrev", typeof (PopupWindow), "Click_Button1"),
			Tuple.Create (typeof (PopupWindow), "ButtonNext", typeof (PopupWindow), "Click_Button3"),
			Tuple.Create (typeof (RandomEvent), "Button1", typeof (RandomEvent), "Click_WatchVideo"),
			Tuple.Create (typeof (RandomEvent), "Button2", typeof (RandomEvent), "Click_BuySkip"),
			Tuple.Create (typeof (RandomEvent), "Button3", typeof (RandomEvent), "Click_Continue"),
			Tuple.Create (typeof (AppSettings), "_ToggleMusic", typeof (AppSettings), "Click_MusicToggle"),
			Tuple.Create (typeof (AppSettings), "_ToggleSound", typeof (AppSettings), "Click_SoundToggle"),
			Tuple.Create (typeof (AppSettings), "_ToggleNotifications", typeof (AppSettings), "Click_NotificationToggle"),
			Tuple.Create (typeof (AppSettings), "_ToggleRewards", typeof (AppSettings), "Click_TaskEmails"),
		};

		/// <summary>Fields that hold a part another field already holds: owner and field, then the
		/// owner and field of the part.</summary>
		static readonly Tuple<Type, string, Type, string>[] SamePart = {
			Tuple.Create (typeof (AppInvestments), "buttonBuy", typeof (AppInvestments), "goFVButtonBuy"),
			Tuple.Create (typeof (TaskSystem), "_tutorialInvestmentsBuy", typeof (AppInvestments), "goFVButtonBuy"),
			Tuple.Create (typeof (TaskSystem), "_tutorialInvestmentsUpgrade", typeof (AppInvestments), "goFVButtonUpgrade"),
			Tuple.Create (typeof (TaskSystem), "_tutorialUpgradesUpgrade", typeof (AppUpgrades), "goUpgradeButton"),
			Tuple.Create (typeof (AppDebug), "_PanelFPS", typeof (PanelMain), "_PanelFPS"),
		};

		/// <summary>Parts that sit inside another part, which the game shows and hides with them: the
		/// owner and field of the part they sit in, then the owner and fields of the parts.</summary>
		static readonly Tuple<Type, string, Type, string[]>[] Inside = {
			Tuple.Create (typeof (PopupWindow), "Button1", typeof (PopupWindow), new[] { "LabelButton1" }),
			Tuple.Create (typeof (PopupWindow), "Button2", typeof (PopupWindow), new[] { "LabelButton2" }),
			Tuple.Create (typeof (PopupWindow), "Button3", typeof (PopupWindow), new[] { "LabelButton3" }),
			Tuple.Create (typeof (PopupWindow), "ButtonX", typeof (PopupWindow), new[] { "LabelButtonX" }),
			Tuple.Create (typeof (PopupWindow), "ButtonPrev", typeof (PopupWindow), new[] { "LabelButtonPrev" }),
			Tuple.Create (typeof (PopupWindow), "ButtonNext", typeof (PopupWindow), new[] { "LabelButtonNext" }),
			Tuple.Create (typeof (PopupWindow), "_EmailRewards", typeof (EmailRewards),
				new[] { "_LabelFrom", "_LabelBody", "_LabelTask", "_LabelReward", "_sprCoin", "_sprHb" }),
			Tuple.Create (typeof (RandomEvent), "ButtonParent", typeof (RandomEvent), new[] { "Button1", "Button2", "Button3" }),
			Tuple.Create (typeof (RandomEvent), "Button1", typeof (RandomEvent), new[] { "LabelButton1" }),
			Tuple.Create (typeof (RandomEvent), "Button2", typeof (RandomEvent), new[] { "LabelButton2", "LabelHbCost" }),
			Tuple.Create (typeof (RandomEvent), "Button3", typeof (RandomEvent), new[] { "LabelButton3" }),
			Tuple.Create (typeof (RandomEvent), "CardBigParent", typeof (RandomEvent),
				new[] { "CardBigLabelDesc", "CardBigLabelResult", "CardBigIcon", "CardBigIconNo" }),
			Tuple.Create (typeof (AppTasks), "_SkipButtonParent", typeof (AppTasks), new[] { "_SkipButton" }),
		};

		/// <summary>Windows shown and hidden as a whole: owner and the field of its window; the owner's art
		/// goes inside.</summary>
		static readonly Tuple<Type, string>[] Windows = {
			Tuple.Create (typeof (PopupWindow), "Panel"), Tuple.Create (typeof (SpeechBubble), "SpeechBubbleParent"),
			Tuple.Create (typeof (TaskSystem), "_goParent"), Tuple.Create (typeof (EmailRewards), "_goParent"),
			Tuple.Create (typeof (OfflineRewards), "_goParent"), Tuple.Create (typeof (AchievementSystem), "_goParent"),
			Tuple.Create (typeof (RandomCardsIcon), "_goParent"), Tuple.Create (typeof (RandomEvent), "Panel"),
		};

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>Builds the scene and sets it up: the engine then sends Awake and OnEnable.</summary>
		public static void Load ()
		{
			PlayerLoop.Reset ();
			var root = new GameObject ("UI Root", typeof (UIRoot), typeof (Camera), typeof (UICamera));

			foreach (Type t in Scripts)
				Child (root.transform, t.Name, Beside.Where (b => b.Item1 == t).Select (b => b.Item2).Concat (new[] { t }).ToArray ());

			var phone = UnityEngine.Object.FindObjectsOfType<SmartPhone> ().Concat (Resources.FindObjectsOfTypeAll<SmartPhone> ()).First ();
			var phoneParent = Child (phone.transform, "Phone");
			var appsParent = Child (phoneParent.transform, "Apps");
			Set (phone, "goPhoneParent", phoneParent);
			Set (phone, "goAppsParent", appsParent);
			for (int i = 0; i < Apps.Length; i++)
				Child (appsParent.transform, string.Format ("App{0:D2}_{1}", i + 1, (BBAppSelection)(i + 1)), Apps [i]);

			// The room's items are shown in the room, whatever app is open.
			Set (Find (typeof (AppUpgrades)), "RoomItemsParent", Child (root.transform, "Room"));

			Child (root.transform, "TimeTravelSequence", typeof (TimeTravelSequence)).SetActive (false);

			foreach (var w in Wired)
				SetPart (Find (w.Item1), w.Item2, Child (Find (w.Item1).transform, w.Item2, w.Item3));

			foreach (var w in Windows) {
				Component owner = Find (w.Item1);
				Type type = owner.GetType ().GetField (w.Item2, Fields).FieldType;
				GameObject window = Child (owner.transform, w.Item2, type == typeof (GameObject) ? Type.EmptyTypes : new[] { type });
				SetPart (owner, w.Item2, window);
				PlayerLoop.PlaceUnder (owner, window.transform);
			}
			foreach (var c in Contained) {
				Component owner = Find (c.Item1);
				GameObject container = Child (owner.transform, c.Item2 + "Parent");
				container.SetActive (c.Item3);
				Set (owner, c.Item2, Sprite (container.transform, c.Item2));
			}
			// An app's full view is a panel of its own, shown only while an item is viewed in full.
			foreach (Type t in new[] { typeof (AppInvestments), typeof (AppUpgrades) })
				SetPart (Find (t), "FullView", Child (Find (t).transform, "FullView", typeof (UIPanel)));
			var main = (PanelMain)Find (typeof (PanelMain));
			foreach (var b in Buttons) {
				Component owner = Find (b.Item1);
				Type type = owner.GetType ().GetField (b.Item2, Fields).FieldType;
				// A button sits where its handler shows it: in its app, on the phone's home screen, on the
				// main screen (the phone's other buttons), or in its owner's window.
				Component handler = Find (b.Item3);
				GameObject under = b.Item2.StartsWith ("goFV") ? Part (owner, "FullView")
					: handler is AppBase ? handler.gameObject
					: handler is SmartPhone ? (b.Item4.StartsWith ("Click_OpenApp") ? phoneParent : main.gameObject)
					: Window (owner) ?? owner.gameObject;
				GameObject button = Child (under.transform, b.Item2, type == typeof (UILabel) ? type : typeof (UISprite));
				var call = new EventDelegate ((MonoBehaviour)handler, b.Item4);
				if (type == typeof (UIToggle))
					button.AddComponent<UIToggle> ().onChange.Add (call);
				else
					button.AddComponent<UIButton> ().onClick.Add (call);
				SetPart (owner, b.Item2, button);
			}
			foreach (var same in SamePart)
				SetPart (Find (same.Item1), same.Item2, Holder (Find (same.Item3), same.Item4));
			foreach (var inside in Inside)
				foreach (string field in inside.Item4)
					Holder (Find (inside.Item3), field).transform.SetParent (Holder (Find (inside.Item1), inside.Item2).transform, false);
			// A menu item template's click goes to its item, and so does each clone's.
			foreach (var w in Wired.Where (w => typeof (MenuItemBase).IsAssignableFrom (w.Item3 [0]))) {
				GameObject template = Part (Find (w.Item1), w.Item2);
				template.AddComponent<UIButton> ().onClick.Add (new EventDelegate ((MonoBehaviour)template.GetComponent (w.Item3 [0]), "Clicked"));
			}
			// The FPS counter sits in the panel that the main screen hides and the debug menu toggles.
			Find (typeof (FPSCounter_NGUI)).transform.SetParent (main._PanelFPS.transform, false);
			// The app's version, as the built scene holds it.
			main._bundleVersion = main._appVersionString = "1.1";
			main._bundleCode = 11;
			BuildCards ((RandomEvent)Find (typeof (RandomEvent)));
			BuildDebugButtons ((AppDebug)Find (typeof (AppDebug)));
			FillArrays ();
			LoadRoomResources ();
			PlayerLoop.LoadScene ();
		}

		static Component Find (Type t)
		{
			return Resources.FindObjectsOfTypeAll (t).Cast<Component> ().First ();
		}

		/// <summary>The window an owner's art sits in, if it has one.</summary>
		static GameObject Window (Component owner)
		{
			return Windows.Where (w => w.Item1 == owner.GetType ()).Select (w => Part (owner, w.Item2)).FirstOrDefault ();
		}

		/// <summary>The part an owner's field holds; a new one in the owner's window, or in the owner,
		/// when the scene has none yet.</summary>
		static GameObject Holder (Component owner, string field)
		{
			GameObject go = Part (owner, field);
			if (go == null) {
				Type type = owner.GetType ().GetField (field, Fields).FieldType;
				go = Child ((Window (owner) ?? owner.gameObject).transform, field, type == typeof (GameObject) ? Type.EmptyTypes : new[] { type });
				SetPart (owner, field, go);
			}
			return go;
		}

		static void Set (Component owner, string field, object value)
		{
			owner.GetType ().GetField (field, Fields).SetValue (owner, value);
		}

		/// <summary>A new object under a parent, with those components.</summary>
		static GameObject Child (Transform parent, string name, params Type[] components)
		{
			var go = new GameObject (name, components);
			go.transform.SetParent (parent, false);
			return go;
		}

		/// <summary>The object an owner's field holds, itself or through its component.</summary>
		static GameObject Part (Component owner, string field)
		{
			object value = owner.GetType ().GetField (field, Fields).GetValue (owner);
			return value as GameObject ?? (value as Component)?.gameObject;
		}

		/// <summary>Sets an owner's field to an object, or to its component of the field's type.</summary>
		static void SetPart (Component owner, string field, GameObject go)
		{
			FieldInfo f = owner.GetType ().GetField (field, Fields);
			f.SetValue (owner, f.FieldType == typeof (GameObject) ? (object)go : go.GetComponent (f.FieldType));
		}

		/// <summary>The card event's three cards: each card holds its icon and, a level down, its button.</summary>
		static void BuildCards (RandomEvent cards)
		{
			GameObject cardsParent = Child (cards.Panel.transform, "CardsParent");
			Set (cards, "CardsParent", cardsParent);
			for (int i = 1; i <= 3; i++) {
				GameObject card = Child (cardsParent.transform, "Card" + i);
				Set (cards, "Card" + i + "Icon", Sprite (card.transform, "Card" + i + "Icon"));
				GameObject face = Child (card.transform, "Face" + i);
				SetPart (cards, "Card" + i + "BG", Button (face.transform, "Card" + i + "BG", cards, "Click_Card", typeof (CustomFrameAnimation)));
			}
			// Before a pick: reveal the cards for hyperbits (its cost on it), or don't play.
			GameObject startGroup = Holder (cards, "ButtonStartGroup");
			Holder (cards, "LabelRevealCost").transform.SetParent (Button (startGroup.transform, "ButtonReveal", cards, "Click_Reveal").transform, false);
			Button (startGroup.transform, "ButtonDontPlay", cards, "Click_DontPlay");
		}

		/// <summary>The debug menu's grid: a button for each of its handlers, in their order.</summary>
		static void BuildDebugButtons (AppDebug debug)
		{
			GameObject grid = Child (debug.transform, "ButtonGrid", typeof (UIGrid));
			SetPart (debug, "_ButtonGrid", grid);
			foreach (MethodInfo m in typeof (AppDebug).GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where (m => m.Name.StartsWith ("Click_")))
				Button (grid.transform, m.Name, debug, m.Name);
			// Its text inputs, the unlock code's and the reset bonus's: a change calls the handler with the input's label.
			foreach (string handler in new[] { "Input_CodeOnChange", "Input_BonusOnChange" }) {
				GameObject input = Child (debug.transform, handler.Replace ("OnChange", ""), typeof (UILabel), typeof (UIInput));
				input.GetComponent<UIInput> ().onChange.Add (new EventDelegate (debug, handler) { parameter = input.GetComponent<UILabel> () });
			}
		}

		/// <summary>A button under a parent, whose click calls a script's handler.</summary>
		static GameObject Button (Transform parent, string name, MonoBehaviour handler, string method, params Type[] more)
		{
			GameObject button = Child (parent, name, new[] { typeof (UISprite), typeof (UIButton) }.Concat (more).ToArray ());
			button.GetComponent<UIButton> ().onClick.Add (new EventDelegate (handler, method));
			return button;
		}

		static UISprite Sprite (Transform parent, string name)
		{
			return Child (parent, name, typeof (UISprite)).GetComponent<UISprite> ();
		}

		/// <summary>The scene's arrays: the character's parts and colours, the card icons, the music.</summary>
		static void FillArrays ()
		{
			var avatar = (Avatar)Find (typeof (Avatar));
			avatar.Avatars = new[] { "CharIdle", "CharTypeNormal", "CharTypeFast" }.Select (n => {
				GameObject group = Child (avatar.transform, n);
				return new Avatar.AvatarGroup {
					Hair = Sprite (group.transform, "Hair-Male"), Hands = Sprite (group.transform, "Hands-Male"),
					Body = Sprite (group.transform, "Body-Male"), Shirt = Sprite (group.transform, "Shirt-Male"),
					FacialHair = Sprite (group.transform, "FacialHair"), Hat = Sprite (group.transform, "Hat"),
					Glasses = Sprite (group.transform, "Glasses"), HairExtra = Sprite (group.transform, "HairExtra"),
				};
			}).ToArray ();
			avatar.ColorsHair = Palette (20);
			avatar.ColorsShirt = Palette (48);
			avatar.ColorsSkin = Palette (8);

			var cards = (RandomEvent)Find (typeof (RandomEvent));
			cards.CardNoIcons = Enumerable.Range (1, 3).Select (i => Sprite (cards.transform, "CardNoIcon" + i)).ToArray ();

			var sound = (SoundManager)Find (typeof (SoundManager));
			foreach (string source in new[] { "MusicMain", "MusicPhone", "SoundAmbient" }) {
				SetPart (sound, source, Child (sound.transform, source, typeof (AudioSource)));
			}
			sound.MusicPhone.clip = new AudioClip { name = "On the phone_loop" };
			foreach (FieldInfo f in typeof (SoundManager).GetFields (Fields).Where (f => f.FieldType == typeof (AudioClip[])))
				f.SetValue (sound, Enumerable.Range (1, 4).Select (i => new AudioClip { name = f.Name + i }).ToArray ());
		}

		static Color[] Palette (int count)
		{
			return Enumerable.Range (0, count).Select (i => Color.Lerp (Color.black, Color.white, i / (float)count)).ToArray ();
		}

		/// <summary>The room items' prefabs that the room data names, under Resources/RoomItems: blank
		/// art, with the pet walker on pets.</summary>
		static void LoadRoomResources ()
		{
			foreach (GoogleFu.DB_RoomUpgradesRow row in GoogleFu.DB_RoomUpgrades.Instance.Rows) {
				var parent = (MyMiniJSON.JSON.jsonDecode (row._data) as Hashtable)? ["parent"] as Hashtable;
				string prefab = parent? ["prefab"] as string;
				if (prefab == null)
					continue;
				var go = new GameObject (prefab, typeof (UISprite));
				if (parent ["petType"] != null)
					go.AddComponent<PetWalk> ();
				PlayerLoop.MakeAsset (go);
				Resources.Assets ["RoomItems/" + prefab] = go;
			}
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>The scene's UI: UIManager, the menu screens, the in-game HUD, the dialogs and overlays, and every button's wiring.</summary>
public static partial class Scene {
	// Objects shared with Scene.cs.
	static UIManager uiManager;
	static InGameController inGame;
	static TapToDismissPopup tapToDismissPopup;
	// The UI's own.
	static Transform ui;
	static ScrollManager scrollManager;
	static UIXScrollView menuView;
	static GameObject homeScreen, gameModesScreen, settingsScreen, aboutScreen;
	static GameModeSelector gameModeSelector;
	static GameOverController gameOver;
	static GameModeNode restartNode;
	static SectorModule sector;
	static UILabel popupAccept, popupDecline;
	static TutorialController tutorial;

	/// <summary>UIManager, the parent of every UI object (so its OnLocalize and ForceRefreshValues broadcasts reach them).</summary>
	static void BuildUIManager() {
		GameObject go = Node("UIManager", uiRoot.transform);
		ui = go.transform;
		uiManager = go.AddComponent<UIManager>();
		uiManager.UI_COLORS = new Color[] {
			new Color(0.93f, 0.97f, 1f),		// 0 base
			new Color(0.14f, 0.74f, 0.93f),	// 1 on, connected
			new Color(0.98f, 0.84f, 0.29f),	// 2 three medals
			new Color(0.98f, 0.18f, 0.29f),	// 3 red: off, locked, critical
			new Color(0.97f, 0.53f, 0.09f),	// 4 warning
			new Color(0.98f, 0.76f, 0.32f)	// 5 low on lives
		};
	}

	/// <summary>The menu, the in-game HUD, the dialogs and the overlays, then UIManager's references to them.</summary>
	static void BuildUI() {
		UISprite background = Spr("MenuBackground", ui, 1080, 1920);
		BuildMenu();
		BuildInGame();
		BuildDialogs();
		BuildOverlays();
		Set(uiManager, "scrollManager", scrollManager);
		Set(uiManager, "menu", menuView);
		Set(uiManager, "inGameController", inGame);
		Set(uiManager, "background", background);
	}

	/// <summary>The UI root's scale; UI wiring that needs gameplay objects: the tap-to-dismiss popup's buttons end its glitch (no code does).</summary>
	static void WireUI() {
		// The UI root's scale, UIManager.UI_TO_WORLD_SCALE: a reference pixel is 0.01 world units, so the 1920-high UI spans 19.2 and
		// the UI camera's half height is 9.6. Set last, so whatever was parented under the root keeps its local values.
		uiRoot.transform.localScale = Vector3.one * UIManager.UI_TO_WORLD_SCALE;
		uiCamera.orthographicSize = 1920f * UIManager.UI_TO_WORLD_SCALE / 2f;
		OnClick(popupAccept.gameObject, () => tapToDismissGlitch.End());
		OnClick(popupDecline.gameObject, () => tapToDismissGlitch.End());
	}

	// ---- Menu --------------------------------------------------------------------------------

	/// <summary>The drag catcher (ScrollManager) and the menu scroll view: home in the centre, game modes below it, settings left, about right.</summary>
	static void BuildMenu() {
		GameObject sm = Node("ScrollManager", ui);
		Wdg(sm, 1080, 1920);
		sm.AddComponent<UIDragScrollView>();
		scrollManager = sm.AddComponent<ScrollManager>();

		GameObject menu = Node("Menu", ui);
		Clip(menu.AddComponent<UIPanel>());
		menuView = menu.AddComponent<UIXScrollView>();
		menuView.customMovement = new Vector2(1f, 1f);
		menu.AddComponent<UICenterOnChild>();

		homeScreen = Page("HomeScreen", menu.transform, 0f, 0f);
		gameModesScreen = Page("GameModesScreen", menu.transform, 0f, -1920f);
		settingsScreen = Page("SettingsScreen", menu.transform, -1080f, 0f);
		aboutScreen = Page("AboutScreen", menu.transform, 1080f, 0f);
		scrollManager.mainMenuSV = menuView;
		scrollManager.center = homeScreen.transform;
		BuildHome();
		BuildGameModes();
		BuildSettings();
		BuildAbout();
	}

	/// <summary>A full-screen page of the menu at its place in the scroll view.</summary>
	static GameObject Page(string name, Transform parent, float x, float y) {
		GameObject go = Node(name, parent);
		Pos(go, x, y);
		Wdg(go, 1080, 1920);
		return go;
	}

	/// <summary>Home: the ways to the other screens, the store, Google Play, Everyplay, rating, and the debug life buttons.</summary>
	static void BuildHome() {
		Transform t = homeScreen.transform;
		HomeController home = homeScreen.AddComponent<HomeController>();
		Lbl("HomeTitle", t, "", 0f, 600f);
		XBtn("GameModesButton", t, "PLAY", 0f, 0f, true, () => scrollManager.ScrollToExit());
		XBtn("SettingsButton", t, "SETTINGS", -300f, -300f, true, () => scrollManager.RecenterOn(settingsScreen));
		XBtn("AboutButton", t, "ABOUT", 300f, -300f, true, () => scrollManager.RecenterOn(aboutScreen));
		XBtn("StoreButton", t, "STORE", 0f, -300f, true, () => uiManager.ShowStore(StoreModal.Intent.Default));
		XBtn("EveryplayButton", t, "REPLAYS", -300f, -500f, true, () => uiManager.ShowEveryplay());
		XBtn("RateButton", t, "RATE US", 300f, -500f, true, () => uiManager.GoToStore());
		Set(home, "achievementsButton", XBtn("AchievementsButton", t, "ACHIEVEMENTS", -300f, -700f, false, () => uiManager.ToAchievements()));
		Set(home, "leaderboardsButton", XBtn("LeaderboardsButton", t, "LEADERBOARDS", 300f, -700f, false, () => uiManager.ToLeaderboards()));
		Btn("ForceLivesUpButton", t, "LIVES +1", -300f, -850f, () => home.ForceLivesUp());
		Btn("ForceLivesDownButton", t, "LIVES -1", 0f, -850f, () => home.ForceLivesDown());
		Btn("ForceNoLivesButton", t, "NO LIVES", 300f, -850f, () => home.ForceNoLives());
	}

	/// <summary>Game modes: the title, the Infinite/Iteration/tutorial panels (GameMode order), the mode selector with its three nodes, and Play.</summary>
	static void BuildGameModes() {
		Transform t = gameModesScreen.transform;
		gameModesScreen.AddComponent<UIPanel>();
		GameModeController gmc = gameModesScreen.AddComponent<GameModeController>();
		gmc.title = TitleAt("GameModes", t, "GAME MODES");
		XBtn("GameModesBackButton", t, "BACK", -400f, 850f, true, () => scrollManager.RecenterMenu());

		// Infinite: highscore and leaderboard ranks.
		GameObject inf = Node("InfinitePanel", t);
		inf.AddComponent<UIPanel>();
		GMInfinite gmi = inf.AddComponent<GMInfinite>();
		gmi.parent = gmc;
		Set(gmi, "highscoreText", Lbl("InfiniteHighscore", inf.transform, "0", 0f, -300f));
		string[] spans = { "allTime", "thisWeek", "today" };
		for (int i = 0; i < 3; i++) {
			Set(gmi, spans[i] + "Score", Lbl("Infinite" + spans[i] + "Score", inf.transform, "-", -200f, -420f - 80f * i));
			Set(gmi, spans[i] + "Rank", Lbl("Infinite" + spans[i] + "Rank", inf.transform, "?", 200f, -420f - 80f * i));
		}
		Btn("InfiniteLeaderboardsButton", inf.transform, "RANKS", 0f, -700f, () => gmi.ShowInfiniteLeaderboards());

		// Iteration: level module, eight level nodes, paging.
		GameObject it = Node("IterationPanel", t);
		it.AddComponent<UIPanel>();
		GMIteration gmit = it.AddComponent<GMIteration>();
		gmit.parent = gmc;
		gmit.levelModule = LevelModule("LevelModule", it.transform, 0f, -250f);
		Btn("ResetLevelButton", gmit.levelModule.transform, "RESET LEVEL", 0f, -200f, () => gmit.levelModule.ForceResetLevel());
		gmit.completionText = Lbl("IterationCompletion", it.transform, "00/32", 0f, -450f);
		gmit.navUp = XBtn("LevelsUpButton", it.transform, "UP", 450f, -550f, false, () => gmit.NavUp());
		gmit.navDown = XBtn("LevelsDownButton", it.transform, "DOWN", 450f, -850f, false, () => gmit.NavDown());
		for (int i = 0; i < 8; i++) gmit.levelNodes[i] = LevelNodeAt("LevelNode" + i, it.transform, -375f + 250f * (i % 4), -580f - 200f * (i / 4));

		// Recursion's place: the tutorial panel, which opens the tutorial overlay.
		GameObject tut = Node("TutorialPanel", t);
		tut.AddComponent<UIPanel>();
		GMTutorial gmt = tut.AddComponent<GMTutorial>();
		Set(gmt, "completion", Lbl("TutorialCompletion", tut.transform, "HOW TO PLAY", 0f, -300f));
		Btn("TutorialButton", tut.transform, "SHOW TUTORIAL", 0f, -500f, () => tutorial.ShowNextPanel());
		Set(gmt, "skip", XBtn("SkipTutorialButton", tut.transform, "SKIP", 0f, -700f, true, () => tutorial.SkipPanel()));
		gmc.gameModePanels = new UIPanel[] { inf.GetComponent<UIPanel>(), it.GetComponent<UIPanel>(), tut.GetComponent<UIPanel>() };

		// The selector scrolls between the mode nodes; tapping the centred one plays.
		GameObject sel = Node("GameModeSelector", t);
		Pos(sel, 0f, 300f);
		sel.AddComponent<UIPanel>();
		UIScrollView sv = sel.AddComponent<UIScrollView>();
		sv.movement = UIScrollView.Movement.Horizontal;
		sel.AddComponent<UICenterOnChild>();
		gameModeSelector = sel.AddComponent<GameModeSelector>();
		Set(gameModeSelector, "parent", gmc);
		gameModeSelector.infiniteMode = ModeNode("InfiniteNode", sel.transform, GameMode.Infinite, "INFINITE", 0f);
		gameModeSelector.iterationMode = ModeNode("IterationNode", sel.transform, GameMode.Iteration, "ITERATION", 400f);
		gameModeSelector.recursionMode = ModeNode("RecursionNode", sel.transform, GameMode.Recursion, "RECURSION", 800f);
		XBtn("PlayButton", t, "PLAY", 0f, 0f, true, () => gmc.BeginGame());
	}

	/// <summary>Settings: sound, language and Google Play toggles, then (waking and starting after them, so it reads their settled values) the panel with the title and the saved statistics.</summary>
	static void BuildSettings() {
		Transform t = settingsScreen.transform;
		XBtn("SettingsBackButton", t, "BACK", 300f, 850f, true, () => scrollManager.RecenterMenu());
		UIXToggle sound = XToggle<SoundToggle>("SoundToggle", t, "SOUND", 300f);
		UIXToggle language = XToggle<LanguageToggle>("LanguageToggle", t, "LANGUAGE", 150f);
		UIXToggle google = XToggle<GooglePlayToggle>("GooglePlayToggle", t, "GOOGLE PLAY", 0f);
		GameObject panel = Node("SettingsPanel", t);
		SettingsController s = panel.AddComponent<SettingsController>();
		TitleAt("Settings", panel.transform, "SETTINGS");
		s.soundToggle = sound;
		s.languageToggle = language;
		s.googleToggle = google;
		s.levelsCompleted = Stat("LevelsCompleted", panel.transform, "LEVELS COMPLETED", -200f);
		s.timePlayed = Stat("TimePlayed", panel.transform, "TIME PLAYED", -280f);
		s.totalRounds = Stat("TotalRounds", panel.transform, "ROUNDS PLAYED", -360f);
		s.fragmentsCollected = Stat("FragmentsCollected", panel.transform, "FRAGMENTS COLLECTED", -440f);
		s.programsDestroyed = Stat("ProgramsDestroyed", panel.transform, "PROGRAMS DESTROYED", -520f);
		s.longestRound = Stat("LongestRound", panel.transform, "LONGEST ROUND", -600f);
	}

	/// <summary>About: the studio's links.</summary>
	static void BuildAbout() {
		Transform t = aboutScreen.transform;
		AboutController a = aboutScreen.AddComponent<AboutController>();
		a.title = TitleAt("About", t, "ABOUT");
		XBtn("AboutBackButton", t, "BACK", -300f, 850f, true, () => scrollManager.RecenterMenu());
		a.facebookButton = XBtn("FacebookButton", t, "FACEBOOK", -300f, 200f, true, () => uiManager.GoToFacebook());
		a.twitterButton = XBtn("TwitterButton", t, "TWITTER", 300f, 200f, true, () => uiManager.GoToTwitter());
		a.googleButton = XBtn("GoogleButton", t, "GOOGLE+", -300f, 0f, true, () => uiManager.GoToGoogle());
		XBtn("WebsiteButton", t, "WEBSITE", 300f, 0f, true, () => uiManager.GoToSydeRix());
		XBtn("MusicButton", t, "MUSIC", -300f, -200f, true, () => uiManager.GoToMusic());
		XBtn("FeedbackButton", t, "FEEDBACK", 300f, -200f, true, () => uiManager.GoToNegativeFeedback());
	}

	// ---- In game -----------------------------------------------------------------------------

	/// <summary>
	/// The in-game scroll view: the HUD, the game-over and pause panels on top of each other, and below them the exit page dragging
	/// reaches. The game-over panel is made first, so it wakes (and hears Everyplay's thumbnails from its Awake) before InGameController hides it.
	/// </summary>
	static void BuildInGame() {
		BuildGameOver(ui);
		GameObject go = Node("InGame", ui);
		Clip(go.AddComponent<UIPanel>());
		UIScrollView sv = go.AddComponent<UIScrollView>();
		sv.movement = UIScrollView.Movement.Vertical;
		go.AddComponent<UICenterOnChild>();
		inGame = go.AddComponent<InGameController>();
		scrollManager.inGameSV = sv;
		scrollManager.inGame = go.transform;

		GameObject hud = Node("HUD", go.transform);
		Wdg(hud, 1080, 1920);
		inGame.inGameObject = hud;
		BuildHud(hud.transform);
		gameOver.transform.SetParent(go.transform, false);
		restartNode.GetComponent<UIDragScrollView>().scrollView = sv;
		inGame.gameOverController = gameOver;
		inGame.pauseController = BuildPause(go.transform);
		Wdg(Node("InGameExit", go.transform), 1080, 1920).transform.localPosition = new Vector3(0f, -1920f, 0f);
	}

	/// <summary>Score, multiplier, corruption, timer, message box, the collect-text pool and the pause button.</summary>
	static void BuildHud(Transform hud) {
		UILabel scoreLabel = Lbl("Score", hud, "0000000", 0f, 850f);
		ScoreWidget score = scoreLabel.gameObject.AddComponent<ScoreWidget>();
		score.targetText = Lbl("ScoreTarget", scoreLabel.transform, "BEST", -150f, -70f);
		score.targetValueText = Lbl("ScoreTargetValue", scoreLabel.transform, "0", 150f, -70f);
		score.backgroundSprites = new UISprite[] { Spr("ScoreBackground", scoreLabel.transform, 500, 150) };
		Set(inGame, "scoreWidget", score);

		GameObject mgo = Node("Multiplier", hud);
		Pos(mgo, -400f, 850f);
		Scale(mgo, 0.2f, Vector3.one * 1.2f, Vector3.one);
		MultiplierWidget m = mgo.AddComponent<MultiplierWidget>();
		m.text = Lbl("MultiplierText", mgo.transform, "1X");
		m.progressTimer = Bar("MultiplierTimer", mgo.transform, out m.progressSprite);
		m.borderSprite = Spr("MultiplierBorder", mgo.transform, 120, 120);
		m.backgroundSprite = Spr("MultiplierBackground", mgo.transform, 120, 120);
		Set(inGame, "multiplierWidget", m);

		GameObject cgo = Node("Corruption", hud);
		Pos(cgo, 400f, 850f);
		Scale(cgo, 0.3f, Vector3.one * 1.2f, Vector3.one);
		CorruptionWidget c = cgo.AddComponent<CorruptionWidget>();
		Set(c, "percentageText", Lbl("CorruptionValue", cgo.transform, "00"));
		Set(c, "percentText", Lbl("CorruptionPercent", cgo.transform, "%", 60f, 0f));
		Set(c, "corruptionText", Lbl("CorruptionText", cgo.transform, "CORRUPTION", 0f, -50f));
		Gradient g = new Gradient();
		g.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(0.14f, 0.74f, 0.93f), 0f), new GradientColorKey(new Color(0.97f, 0.53f, 0.09f), 0.6f), new GradientColorKey(new Color(0.98f, 0.18f, 0.29f), 1f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
		Set(c, "colorRange", g);
		Set(inGame, "corruptionWidget", c);

		GameObject tgo = Node("Timer", hud);
		Pos(tgo, 0f, 720f);
		TimerWidget timer = tgo.AddComponent<TimerWidget>();
		timer.timerText = Lbl("TimerText", tgo.transform, "0:00.00");
		timer.timerBg = Spr("TimerBackground", tgo.transform, 300, 80);
		Set(inGame, "timerWidget", timer);

		GameObject mb = Node("MessageBox", hud);
		Wdg(mb, 900, 120);
		TweenPosition mtp = Tw<TweenPosition>(mb, 0.3f);
		mtp.from = new Vector3(0f, 1100f, 0f);
		mtp.to = new Vector3(0f, 600f, 0f);
		MessageBox box = mb.AddComponent<MessageBox>();
		Set(box, "message", Lbl("MessageText", mb.transform, ""));
		Set(box, "warningIcon", Spr("MessageIcon", mb.transform, 80, 80));
		Set(box, "colouredSprites", new UISprite[] { Spr("MessageBorder", mb.transform, 900, 120) });
		Set(box, "COLORS", new Color[] { new Color(0.31f, 0.95f, 0.42f), new Color(0.14f, 0.74f, 0.93f), new Color(0.98f, 0.84f, 0.29f), new Color(0.97f, 0.53f, 0.09f), new Color(0.98f, 0.18f, 0.29f) });
		Set(inGame, "messageBox", box);

		GameObject ct = Engine.CreatePrefab("CollectText");
		ct.AddComponent<UILabel>();
		ct.AddComponent<CollectText>().scrollSpeed = 1f;
		Spr("CollectTextShadow", ct.transform, 100, 40);
		Spr("CollectTextGlow", ct.transform, 100, 40);
		Set(inGame, "collectTextObject", ct);
		Set(inGame, "collectTextContainer", Node("CollectTexts", hud));

		Btn("PauseButton", hud, "PAUSE", 450f, -850f, () => inGame.Pause());
	}

	/// <summary>Game over: the sector bar, the Infinite and Iteration result modules (whose slide-out tween finishes the screen), restart, sharing, replay and the event countdown.</summary>
	static void BuildGameOver(Transform parent) {
		GameObject go = Node("GameOver", parent);
		go.AddComponent<UIPanel>();
		gameOver = go.AddComponent<GameOverController>();
		Transform t = go.transform;

		// Sector (experience) bar with its ad prompt and debug buttons.
		GameObject sgo = Node("Sector", t);
		Pos(sgo, 0f, 700f);
		Scale(sgo, 0.5f, Vector3.one, Vector3.one * 1.1f);
		sector = sgo.AddComponent<SectorModule>();
		Set(sector, "sectorNumber", Lbl("SectorNumber", sgo.transform, "00", -450f, 0f));
		Set(sector, "expParticleTarget", Node("ExpTarget", sgo.transform).transform);
		Set(sector, "levelCapExpParticleTarget", Node("ExpCapTarget", sgo.transform).transform);
		UISprite fg;
		UIProgressBar bar = Bar("SectorProgress", sgo.transform, out fg);
		bar.backgroundWidget = Spr("SectorProgressBackground", bar.transform, 800, 40);
		Set(sector, "progressBar", bar);
		Set(sector, "percentage", Lbl("SectorPercentage", sgo.transform, "0%", 450f, 0f));
		Set(sector, "border", Spr("SectorBorder", sgo.transform, 820, 60));
		Set(sector, "xpBoostMultiplier", Lbl("XpBoost", sgo.transform, "", 0f, -60f));
		UISprite moreXp = Spr("MoreXpButton", sgo.transform, 200, 80);
		moreXp.transform.localPosition = new Vector3(300f, -60f, 0f);
		Scale(moreXp.gameObject, 0.5f, Vector3.one, Vector3.one * 1.1f);
		OnClick(moreXp.gameObject, () => sector.ShowExpBoostAd());
		Set(sector, "moreXp", moreXp);
		Btn("ForceLevelUpButton", sgo.transform, "LEVEL +1", -300f, -140f, () => sector.ForceLevelUp());
		Btn("ForceLevelDownButton", sgo.transform, "LEVEL -1", 0f, -140f, () => sector.ForceLevelDown());
		Btn("RemoveBoostButton", sgo.transform, "NO BOOST", 300f, -140f, () => sector.ForceRemoveBoost());
		Set(gameOver, "sector", sector);

		// Infinite result: counts the score up against the best, then slides out.
		GameObject im = Node("InfiniteModule", t);
		Pos(im, 0f, 250f);
		TweenPosition itp = Tw<TweenPosition>(im, 0.4f);
		itp.from = new Vector3(0f, 250f, 0f);
		itp.to = new Vector3(0f, 450f, 0f);
		itp.onFinished.Add(new EventDelegate(() => gameOver.OnModuleFinished()));
		Scale(im, 0.3f, Vector3.one * 1.3f, Vector3.one);
		InfiniteModule inf = im.AddComponent<InfiniteModule>();
		UIProgressBar[] bars = new UIProgressBar[4];
		for (int i = 0; i < 4; i++) bars[i] = Bar("InfiniteBar" + i, im.transform, out fg);
		Set(inf, "progressBars", bars);
		Set(inf, "scoreText", Lbl("InfiniteScore", im.transform, "0", 0f, 60f));
		Set(inf, "recordText", Lbl("InfiniteRecord", im.transform, "", 0f, -40f));
		Set(gameOver, "infiniteModule", inf);

		// Iteration result: the same level module as the level screen, sliding out when done.
		IterationModule lm = LevelModule("GameOverLevelModule", t, 0f, 250f);
		lm.GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(() => gameOver.OnModuleFinished()));
		Set(gameOver, "progressionModule", lm);

		restartNode = ModeNode("RestartButton", t, GameMode.Infinite, "RESTART", 0f);
		restartNode.transform.localPosition = new Vector3(0f, -200f, 0f);
		restartNode.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => gameOver.RestartGame()));
		Set(gameOver, "restartNode", restartNode);
		Set(gameOver, "spawnText", Lbl("SpawnText", restartNode.transform, "RESTART", 0f, -150f));

		gameOver.leaderboardsButton = XBtn("GameOverLeaderboardsButton", t, "LEADERBOARD", -300f, -500f, false, () => gameOver.ShowLeaderboard());
		gameOver.storeButton = XBtn("GameOverStoreButton", t, "STORE", 300f, -500f, false, () => uiManager.ShowStore(StoreModal.Intent.Experience));
		gameOver.facebookButton = XBtn("FacebookShareButton", t, "SHARE ON FACEBOOK", -300f, -700f, false, () => gameOver.ShareToFacebook());
		gameOver.twitterButton = XBtn("TwitterShareButton", t, "SHARE ON TWITTER", 300f, -700f, false, () => gameOver.ShareToTwitter());
		foreach (UIXButton b in new[] { gameOver.facebookButton, gameOver.twitterButton }) {
			TweenPosition tp = Tw<TweenPosition>(b.gameObject, 0.3f);
			tp.from = b.transform.localPosition;
			tp.to = b.transform.localPosition + new Vector3(0f, -120f, 0f);
		}
		Btn("ShareButton", t, "SHARE", 0f, -600f, () => gameOver.ShareNative());
		Btn("MissionLogButton", t, "BUG LIST", 0f, -380f, () => gameOver.ShowMissionLog());

		UIButton replay = Btn("ReplayButton", t, "WATCH REPLAY", 0f, -850f, () => gameOver.ShowReplayModal());
		gameOver.replayWidget = replay.GetComponent<UIWidget>();
		GameObject thumb = Node("ReplayThumbnail", replay.transform);
		thumb.AddComponent<UITexture>();
		thumb.AddComponent<EveryplayThumbnail>();

		Lbl("EventCountdown", t, "", 0f, 500f).gameObject.AddComponent<EventCountdown>();
	}

	/// <summary>Pause: the mission list (or the level module in Iteration), resume and exit.</summary>
	static PauseController BuildPause(Transform parent) {
		GameObject go = Node("Pause", parent);
		go.AddComponent<UIPanel>();
		PauseController p = go.AddComponent<PauseController>();
		Set(p, "twoFingerTap", Lbl("TwoFingerTap", go.transform, "TAP WITH TWO FINGERS TO RESUME", 0f, 800f));
		Set(p, "bugList", BugList("PauseBugList", go.transform, 300f).gameObject);
		Set(p, "levelModule", LevelModule("PauseLevelModule", go.transform, 0f, 300f).gameObject);
		Btn("ResumeButton", go.transform, "RESUME", 0f, -300f, () => inGame.Resume());
		Btn("ExitButton", go.transform, "EXIT", 0f, -500f, () => inGame.Exit());
		return p;
	}

	// ---- Dialogs -----------------------------------------------------------------------------

	/// <summary>The modal dialogs UIManager names; each hides itself when it wakes and shows on demand.</summary>
	static void BuildDialogs() {
		Transform box;

		OutOfLivesModal ool = Modal<OutOfLivesModal>("OutOfLives", "OUT OF LIVES", "", true, out box);
		Set(ool, "videoLivesRewarded", Lbl("VideoLivesRewarded", box, "10", -300f, -100f));
		Set(ool, "waitLivesRewarded", Lbl("WaitLivesRewarded", box, "10", 300f, -100f));
		Set(ool, "buyMoreButton", XBtn("BuyLivesButton", box, "BUY MORE", 0f, -400f, false, () => ool.ShowStore()));
		Set(ool, "watchVideoButton", XBtn("WatchVideoButton", box, "WATCH A VIDEO", -300f, -250f, false, () => uiManager.ShowAd("lives-refill")));
		Set(ool, "waitButton", XBtn("WaitButton", box, "WAIT", 300f, -250f, false, () => ool.Dismiss()));
		uiManager.OutOfLivesModal = ool;

		// Level up: the dialog box is the content-unlock card; the sector bar is borrowed from the game-over screen.
		ProgressBarModal lu = Modal<ProgressBarModal>("LevelUp", "LEVEL UP", "", false, out box);
		Animation cardAnim = box.gameObject.AddComponent<Animation>();
		foreach (string clip in new[] { "ui_content-unlock_glitch", "ui_content-unlock_event", "ui_content-unlock_level" }) cardAnim.AddClip(new AnimationClip { length = 0.3f }, clip);	// a card plays before the next tap shows the next
		ContentUnlockWidget card = box.gameObject.AddComponent<ContentUnlockWidget>();
		Set(card, "unlockType", Lbl("UnlockType", box, "", 0f, 200f));
		Set(card, "unlockName", Lbl("UnlockName", box, "", 0f, -200f));
		UIWidget image = Wdg(Node("UnlockImage", box), 300, 300);
		Set(card, "imageUnlock", image);
		Set(card, "unlockSprite", Spr("UnlockSprite", image.transform, 300, 300));
		LevelNode unlocked = LevelNodeAt("UnlockedLevelNode", box, 0f, 0f);
		Btn("GoToLevelButton", unlocked.transform, "PLAY IT", 0f, -150f, () => lu.GoToNewLevel());
		Set(card, "levelUnlock", unlocked);
		Set(lu, "sector", sector);
		lu.gameOverController = gameOver.transform;
		lu.progressBarContainer = Wdg(Node("LevelUpProgressBar", lu.transform), 900, 100);
		lu.progressBarContainer.transform.localPosition = new Vector3(0f, 500f, 0f);
		Set(lu, "wantMoreXpButton", XBtn("WantMoreXpButton", lu.transform, "WANT MORE XP?", 0f, -500f, false, () => lu.ShowStore()));
		GameObject rgo = Node("RatingWidget", lu.transform);
		Pos(rgo, 0f, -400f);
		RatingWidget rating = rgo.AddComponent<RatingWidget>();
		UILabel rtitle = Lbl("RatingTitle", rgo.transform, "", 0f, 100f);
		Fade(rtitle.gameObject, 0.3f, 0f, 1f);
		Set(rating, "title", rtitle);
		Set(rating, "yesButton", XBtn("RateYesButton", rgo.transform, "YES", -250f, -50f, false, () => rating.OnYes()));
		Set(rating, "noButton", XBtn("RateNoButton", rgo.transform, "NO", 250f, -50f, false, () => rating.OnNo()));
		Set(lu, "ratingWidget", rgo);
		Set(lu, "gameModeSelector", gameModeSelector);
		uiManager.LevelUpModal = lu;

		// Store: the grid is filled from StoreManager.Items with subheadings and item nodes.
		StoreModal store = Modal<StoreModal>("Store", "STORE", "", true, out box);
		Set(store, "errorLabel", Lbl("StoreError", box, "PURCHASE FAILED", 0f, -700f));
		GameObject grid = Node("StoreGrid", box);
		grid.AddComponent<UIPanel>();
		grid.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
		UIGrid items = grid.AddComponent<UIGrid>();
		items.arrangement = UIGrid.Arrangement.Vertical;
		items.cellHeight = 180f;
		Set(store, "grid", items);
		GameObject sub = Engine.CreatePrefab("StoreSubheading");
		Wdg(sub, 900, 80);
		Lbl("SubheadingText", sub.transform, "");
		Set(store, "subheadingPrefab", sub);
		Set(store, "storeItemPrefab", StoreItemPrefab());
		uiManager.StoreModal = store;

		BugListModal bl = Modal<BugListModal>("BugList", "BUG LIST", "", true, out box);
		Set(bl, "bugList", BugList("BugListModule", box, 200f));
		GameObject lc = Node("LifeCounter", box);
		Pos(lc, 0f, -500f);
		Wdg(lc, 300, 120);
		LifeCounterWidget life = lc.AddComponent<LifeCounterWidget>();
		Set(life, "livesText", Lbl("LivesText", lc.transform, "00"));
		Set(life, "moreIn", Lbl("LivesMoreIn", lc.transform, "", 0f, -80f));
		Set(life, "icon", Spr("LivesIcon", lc.transform, 80, 80));
		Set(life, "background", Spr("LivesBackground", lc.transform, 300, 120));
		OnClick(lc, () => life.ShowLivesModal());
		Set(bl, "lifeCounter", life);
		uiManager.BugListModal = bl;

		uiManager.CloudSaveModal = Modal<ModalDialog>("CloudSave", "CLOUD SAVE", "A NEWER SAVE WAS LOADED FROM THE CLOUD", true, out box);
		uiManager.NoAdsModal = Modal<ModalDialog>("NoAds", "NO ADS", "NO VIDEO IS AVAILABLE RIGHT NOW", true, out box);
		uiManager.ConnectingModal = Modal<ModalDialog>("Connecting", "CONNECTING", "SIGNING IN TO GOOGLE PLAY", true, out box);
	}

	/// <summary>The store's item node prefab: names, price, icon, a collider and the click trigger StoreItemNode listens to.</summary>
	static GameObject StoreItemPrefab() {
		GameObject go = Engine.CreatePrefab("StoreItem");
		Wdg(go, 900, 160);
		go.AddComponent<BoxCollider>().size = new Vector3(900f, 160f, 1f);
		go.AddComponent<UIEventTrigger>();
		go.AddComponent<UIDragScrollView>();
		StoreItemNode n = go.AddComponent<StoreItemNode>();
		Set(n, "itemName", Lbl("ItemName", go.transform, "", -200f, 30f));
		Set(n, "description", Lbl("ItemDescription", go.transform, "", -200f, -30f));
		Set(n, "price", Lbl("ItemPrice", go.transform, "", 350f, 0f));
		Set(n, "icon", Spr("ItemIcon", go.transform, 120, 120));
		Set(n, "colouredSprites", new UISprite[] { Spr("ItemBorder", go.transform, 900, 160) });
		return go;
	}

	/// <summary>A modal dialog: its dimmer (tapping it dismisses), title, description, dialog box and tap-to-dismiss hint.</summary>
	static T Modal<T>(string name, string title, string description, bool tapToDismiss, out Transform box) where T : ModalDialog {
		GameObject go = Node(name + "Modal", ui);
		go.AddComponent<UIPanel>();
		go.AddComponent<Animation>();
		UISprite dimmer = Spr(name + "Dismiss", go.transform, 1080, 1920);
		dimmer.color = new Color(0f, 0f, 0f, 0.8f);
		UIWidget dialogBox = Wdg(Node(name + "Box", go.transform), 900, 1200);
		dialogBox.gameObject.AddComponent<AnimatedAlpha>();
		UILabel tap = Lbl(name + "TapToDismiss", go.transform, "TAP TO DISMISS", 0f, -850f);
		Fade(tap.gameObject, 1f, 0f, 1f);
		T m = go.AddComponent<T>();
		Set(m, "showAnim", new AnimationClip());
		Set(m, "hideAnim", new AnimationClip());
		Set(m, "titleLabel", Lbl(name + "Title", go.transform, title, 0f, 650f));
		Set(m, "descriptionLabel", Lbl(name + "Description", go.transform, description, 0f, 550f));
		Set(m, "dimmer", dimmer);
		Set(m, "dialogBox", dialogBox);
		Set(m, "tapToDismiss", tap);
		m.isTapToDismiss = tapToDismiss;
		OnClick(dimmer.gameObject, () => m.Dismiss());
		box = dialogBox.transform;
		return m;
	}

	// ---- Overlays ----------------------------------------------------------------------------

	/// <summary>The tap-to-dismiss popup, the tutorial overlay and the chat log.</summary>
	static void BuildOverlays() {
		GameObject pop = Node("TapToDismissPopup", ui);
		Wdg(pop, 800, 500);
		pop.AddComponent<Animation>();
		tapToDismissPopup = pop.AddComponent<TapToDismissPopup>();
		tapToDismissPopup.showAnim = new AnimationClip();
		tapToDismissPopup.hideAnim = new AnimationClip();
		Set(tapToDismissPopup, "title", Lbl("PopupTitle", pop.transform, "", 0f, 150f));
		Set(tapToDismissPopup, "subtitle", Lbl("PopupSubtitle", pop.transform, "", 0f, 50f));
		popupAccept = Lbl("PopupAcceptButton", pop.transform, "", -200f, -150f);
		popupDecline = Lbl("PopupDeclineButton", pop.transform, "", 200f, -150f);
		Set(tapToDismissPopup, "acceptButton", popupAccept);
		Set(tapToDismissPopup, "declineButton", popupDecline);

		GameObject tut = Node("Tutorial", ui);
		tut.AddComponent<UIPanel>();
		tutorial = tut.AddComponent<TutorialController>();
		string[] tips = { "SWIPE TO MOVE FROM NODE TO NODE", "COLLECT FRAGMENTS, AVOID PROGRAMS", "KEEP THE CORRUPTION DOWN" };
		UIWidget[] panels = new UIWidget[tips.Length];
		for (int i = 0; i < tips.Length; i++) {
			panels[i] = Wdg(Node("TutorialInfo" + i, tut.transform), 900, 400);
			Lbl("TutorialInfoText" + i, panels[i].transform, tips[i]);
		}
		Set(tutorial, "infoPanels", panels);
		UILabel tap = Lbl("TutorialTapToDismiss", tut.transform, "TAP TO DISMISS", 0f, -850f);
		Fade(tap.gameObject, 1f, 0f, 1f);
		Set(tutorial, "tapToDismiss", tap);

		GameObject log = Node("ChatLog", ui);
		UIPanel logPanel = log.AddComponent<UIPanel>();
		GameObject lines = Node("ChatLogText", log.transform);
		lines.AddComponent<UILabel>();
		lines.AddComponent<UITextList>();
		ChatLog chat = lines.AddComponent<ChatLog>();
		chat.panel = logPanel;
		chat.chatLogTypes = new ChatLog.ChatLogType[] {
			new ChatLog.ChatLogType { TextType = ChatLog.TextType.Base, Color = new Color32(238, 247, 255, 255) },
			new ChatLog.ChatLogType { TextType = ChatLog.TextType.Info, Color = new Color32(36, 189, 238, 255) },
			new ChatLog.ChatLogType { TextType = ChatLog.TextType.Notification, Color = new Color32(79, 242, 107, 255) },
			new ChatLog.ChatLogType { TextType = ChatLog.TextType.Error, Color = new Color32(250, 46, 74, 255) }
		};
	}

	// ---- Parts -------------------------------------------------------------------------------

	/// <summary>A UI object as the scene holds it: in its parent's space (local values kept, whatever the parent's scale).</summary>
	static GameObject Node(string name, Transform parent) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>A UI object with one component.</summary>
	static T Node<T>(string name, Transform parent) where T : Component {
		return Node(name, parent).AddComponent<T>();
	}

	/// <summary>A scroll view's panel, clipped to the screen.</summary>
	static void Clip(UIPanel p) {
		p.clipping = UIDrawCall.Clipping.SoftClip;
		p.baseClipRegion = new Vector4(0f, 0f, 1080f, 1920f);
	}

	/// <summary>Places an object in its parent.</summary>
	static void Pos(GameObject go, float x, float y) {
		go.transform.localPosition = new Vector3(x, y, 0f);
	}

	/// <summary>Gives an object a sized UIWidget (or returns the widget it has).</summary>
	static UIWidget Wdg(GameObject go, int width, int height) {
		UIWidget w = go.GetComponent<UIWidget>();
		if (w == null) w = go.AddComponent<UIWidget>();
		w.width = width;
		w.height = height;
		return w;
	}

	/// <summary>A label with its text.</summary>
	static UILabel Lbl(string name, Transform parent, string text, float x = 0f, float y = 0f) {
		UILabel l = Node<UILabel>(name, parent);
		l.text = text;
		Pos(l.gameObject, x, y);
		return l;
	}

	/// <summary>A blank placeholder sprite.</summary>
	static UISprite Spr(string name, Transform parent, int width, int height) {
		UISprite s = Node<UISprite>(name, parent);
		s.spriteName = "blank";
		s.width = width;
		s.height = height;
		return s;
	}

	/// <summary>A tween the game plays from code: disabled until then.</summary>
	static T Tw<T>(GameObject go, float duration) where T : UITweener {
		T t = go.AddComponent<T>();
		t.duration = duration;
		t.enabled = false;
		return t;
	}

	/// <summary>A code-played alpha tween.</summary>
	static TweenAlpha Fade(GameObject go, float duration, float from, float to) {
		TweenAlpha t = Tw<TweenAlpha>(go, duration);
		t.from = from;
		t.to = to;
		return t;
	}

	/// <summary>A code-played scale tween.</summary>
	static TweenScale Scale(GameObject go, float duration, Vector3 from, Vector3 to) {
		TweenScale t = Tw<TweenScale>(go, duration);
		t.from = from;
		t.to = to;
		return t;
	}

	/// <summary>A code-played tween moving an object by dy from where it is (a press or select nudge).</summary>
	static TweenPosition Nudge(GameObject go, float dy) {
		TweenPosition t = Tw<TweenPosition>(go, 0.1f);
		t.from = go.transform.localPosition;
		t.to = go.transform.localPosition + new Vector3(0f, dy, 0f);
		return t;
	}

	/// <summary>Makes an object clickable: a UIButton whose onClick calls the game's handlers.</summary>
	static UIButton OnClick(GameObject go, params EventDelegate.Callback[] handlers) {
		UIButton b = go.GetComponent<UIButton>();
		if (b == null) b = go.AddComponent<UIButton>();
		foreach (EventDelegate.Callback h in handlers) b.onClick.Add(new EventDelegate(h));
		return b;
	}

	/// <summary>A plain button with a caption.</summary>
	static UIButton Btn(string name, Transform parent, string caption, float x, float y, params EventDelegate.Callback[] handlers) {
		GameObject go = Node(name, parent);
		Pos(go, x, y);
		Wdg(go, 320, 120);
		Lbl(name + "Text", go.transform, caption);
		return OnClick(go, handlers);
	}

	/// <summary>A UIXButton: fades and scales in when enabled (by code, or once its screen is centred when startsEnabled), with its press tween.</summary>
	static UIXButton XBtn(string name, Transform parent, string caption, float x, float y, bool startsEnabled, params EventDelegate.Callback[] handlers) {
		UIButton b = Btn(name, parent, caption, x, y, handlers);
		Fade(b.gameObject, 0.25f, 0f, 1f);
		Scale(b.gameObject, 0.25f, Vector3.one * 0.8f, Vector3.one);
		UISprite bg = Spr(name + "Background", b.transform, 320, 120);
		TweenPosition press = Nudge(bg.gameObject, -10f);
		Fade(bg.gameObject, 0.25f, 0f, 1f);
		UIXButton xb = b.gameObject.AddComponent<UIXButton>();
		xb.startsEnabled = startsEnabled;
		xb.background = bg;
		xb.button = b;
		xb.depressTween = press;
		return xb;
	}

	/// <summary>A settings toggle: UIToggle and collider, caption (with its press tween), subtext and background.</summary>
	static T XToggle<T>(string name, Transform parent, string caption, float y) where T : UIXToggle {
		GameObject go = Node(name, parent);
		Pos(go, 0f, y);
		Wdg(go, 800, 120);
		go.AddComponent<BoxCollider>().size = new Vector3(800f, 120f, 1f);
		go.AddComponent<UIToggle>();
		UILabel main = Lbl(name + "Text", go.transform, caption, -200f, 0f);
		Nudge(main.gameObject, -10f);
		T t = go.AddComponent<T>();
		Set(t, "mainLabel", main);
		Set(t, "subtext", Lbl(name + "Subtext", go.transform, "", 250f, 0f));
		Set(t, "background", Spr(name + "Background", go.transform, 800, 120));
		return t;
	}

	/// <summary>A statistics row on the settings screen: caption and value label.</summary>
	static UILabel Stat(string name, Transform parent, string caption, float y) {
		Lbl(name + "Caption", parent, caption, -200f, y);
		return Lbl(name, parent, "0", 300f, y);
	}

	/// <summary>A screen title with its four info lines.</summary>
	static TitleWidget TitleAt(string prefix, Transform parent, string text) {
		TitleWidget t = Node<TitleWidget>(prefix + "Title", parent);
		Pos(t.gameObject, 0f, 800f);
		t.titleText = Lbl(prefix + "TitleText", t.transform, text);
		for (int i = 0; i < 4; i++) t.infoTexts[i] = Lbl(prefix + "Info" + i, t.transform, "", 300f, -40f * i);
		return t;
	}

	/// <summary>A progress bar with its fill sprite.</summary>
	static UIProgressBar Bar(string name, Transform parent, out UISprite fill) {
		UIProgressBar bar = Node<UIProgressBar>(name, parent);
		fill = Spr(name + "Fill", bar.transform, 800, 40);
		bar.foregroundWidget = fill;
		return bar;
	}

	/// <summary>A game-mode node: its clips, colour, centre text, a drag passed to the scroll view it sits in, and a button calling Click.</summary>
	static GameModeNode ModeNode(string name, Transform parent, GameMode mode, string text, float x) {
		GameObject go = Node(name, parent);
		Pos(go, x, 0f);
		Wdg(go, 360, 360);
		Animation a = go.AddComponent<Animation>();
		foreach (string clip in new[] { "ui_game-mode_idle", "ui_game-mode_disabled", "ui_game-mode_click" }) a.AddClip(new AnimationClip(), clip);
		go.AddComponent<AnimatedColor>();
		GameModeNode n = go.AddComponent<GameModeNode>();
		n.GameMode = mode;
		Set(n, "centerText", Lbl(name + "Text", go.transform, text));
		Set(n, "enabledText", text);
		go.AddComponent<UIDragScrollView>().scrollView = parent.GetComponentInParent<UIScrollView>();
		OnClick(go, () => n.Click());
		return n;
	}

	/// <summary>A level node: a toggle with a medal progress bar, number and unlock labels, and the select tweens.</summary>
	static LevelNode LevelNodeAt(string name, Transform parent, float x, float y) {
		GameObject go = Node(name, parent);
		Pos(go, x, y);
		Wdg(go, 200, 160);
		go.AddComponent<UIProgressBar>().foregroundWidget = Spr(name + "Progress", go.transform, 200, 20);
		go.AddComponent<UIToggle>();
		UILabel number = Lbl(name + "Number", go.transform, "00");
		Nudge(number.gameObject, 20f);
		UISprite bg = Spr(name + "Background", go.transform, 200, 160);
		Fade(bg.gameObject, 0.2f, 0.4f, 1f);
		LevelNode n = go.AddComponent<LevelNode>();
		Set(n, "levelNumber", number);
		Set(n, "unlocksAt", Lbl(name + "UnlocksAt", go.transform, "00", 0f, -50f));
		Set(n, "background", bg);
		Set(n, "check", Spr(name + "Check", go.transform, 40, 40));
		Set(n, "border", Spr(name + "Border", go.transform, 200, 160));
		return n;
	}

	/// <summary>A level module: number, best and round scores, time limit, three medals and the bars between them; its default clip and slide tween.</summary>
	static IterationModule LevelModule(string name, Transform parent, float x, float y) {
		GameObject go = Node(name, parent);
		Pos(go, x, y);
		Animation a = go.AddComponent<Animation>();
		a.AddClip(new AnimationClip(), "ui_level-module_show");
		a.clip = a.GetClip("ui_level-module_show");
		TweenPosition tp = Tw<TweenPosition>(go, 0.4f);
		tp.from = new Vector3(x, y, 0f);
		tp.to = new Vector3(x, y + 200f, 0f);
		IterationModule m = go.AddComponent<IterationModule>();
		Transform t = go.transform;
		Set(m, "levelNumber", Lbl(name + "Number", t, "00", -350f, 100f));
		Set(m, "bestScore", Lbl(name + "Best", t, "----", 0f, 100f));
		Set(m, "roundScore", Lbl(name + "RoundScore", t, "0", 0f, 0f));
		Set(m, "targetTime", Lbl(name + "TargetTime", t, "00:00", 350f, 100f));
		MedalNode[] medals = new MedalNode[3];
		for (int i = 0; i < 3; i++) {
			MedalType type = (MedalType)i;
			medals[i] = Node<MedalNode>(name + type, t);
			Pos(medals[i].gameObject, -300f + 300f * i, -80f);
			medals[i].Type = type;
			Set(medals[i], "score", Lbl(name + type + "Score", medals[i].transform, "0"));
			Set(medals[i], "complete", Spr(name + type + "Complete", medals[i].transform, 40, 40));
		}
		Set(m, "medals", medals);
		UISprite fill;
		Set(m, "bronzeToSilverProgress", Bar(name + "BronzeToSilver", t, out fill));
		Set(m, "silverToGoldProgress", Bar(name + "SilverToGold", t, out fill));
		return m;
	}

	/// <summary>A mission list: the grid with its three mission nodes (each with its completion clip).</summary>
	static BugListModule BugList(string name, Transform parent, float y) {
		GameObject go = Node(name, parent);
		Pos(go, 0f, y);
		BugListModule module = go.AddComponent<BugListModule>();
		UIGrid grid = Node<UIGrid>(name + "Grid", go.transform);
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 150f;
		List<BugListNode> nodes = new List<BugListNode>();
		for (int i = 0; i < MissionManager.MAX_MISSIONS; i++) {
			GameObject n = Node(name + "Mission" + i, grid.transform);
			n.AddComponent<Animation>().AddClip(new AnimationClip(), "ui_bug-list-node_complete");
			BugListNode node = n.AddComponent<BugListNode>();
			Set(node, "description", Lbl(n.name + "Description", n.transform, "", -100f, 0f));
			Set(node, "livesRewarded", Lbl(n.name + "Lives", n.transform, "00", 400f, 0f));
			UISprite fill;
			Set(node, "progress", Bar(n.name + "Progress", n.transform, out fill));
			Set(node, "icon", Spr(n.name + "Icon", n.transform, 80, 80));
			nodes.Add(node);
		}
		Set(module, "bugListGrid", grid);
		Set(module, "missions", nodes);
		return module;
	}
}

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;

/// <summary>
/// Singleton component; Instance is assigned in Awake and used by the other game systems to reach
/// the task state.
/// </summary>
public class TaskSystem : MonoBehaviour {
    public UILabel _LabelContents;
    public UISprite _sprBG;
    public UISprite _sprHandPoint;
    public UISprite _sprHandTap;
    public UISprite _sprCheck;
    public GameObject _goParent;
    public GameObject _goRewardSpawnPoint;
    public GameObject _goTaskParent;
    public GameObject WindowFG;
    public UILabel _LabelTask;
    public UILabel _LabelTaskTitle;
    public UILabel _LabelReward;
    public UISprite _sprCoin;
   public UISprite _sprHyperbit;
    public GameObject _tutorialInvestmentsApp;
    public GameObject _tutorialInvestmentsBuy;
    public GameObject _tutorialInvestmentsUpgrade;
    public GameObject _tutorialInvestmentsLottery;
    public GameObject _tutorialUpgradesApp;
    public GameObject _tutorialUpgradesBitminer;
    public GameObject _tutorialUpgradesUpgrade;
    public UIScrollView _tutorialInvestmentsScroll;
    public UIScrollView _tutorialUpgradesScroll;
    public UIButton _taskComplete;

    public static TaskSystem Instance;
    /// <summary>
    /// Row ID of the active task, parsed from the row; ProcessTask switches on it, and 100 marks a
    /// generated task.
    /// </summary>
    int _currentTaskID = -1;
    /// <summary>
    /// Step within the active task; -1 means not started. ProcessTask increments it before
    /// dispatching, so the first step is 0.
    /// </summary>
    int _currentTaskStage = -1;
    /// <summary>
    /// Either a tutorial row from DB_Tasks or a row built by a Spawn method; its description and
    /// reward code drive the labels and the payout.
    /// </summary>
    GoogleFu.DB_TasksRow _currentTaskRow;

    /// <summary>
    /// What CheckTaskComplete measures; none means no live goal, and CheckNeedNewTask then
    /// generates one.
    /// </summary>
    TaskGoalType _goalType;
    [NonSerialized]
    public TaskWindowState _windowState;
    InvestmentEntry _ieGoal;
    int _goalTotal;
    /// <summary>
    /// Absolute counter value to reach, computed as the player's stat at spawn time plus
    /// _goalTotal, so only progress made after the spawn counts.
    /// </summary>
    long _goalTotalBig;
    /// <summary>
    /// 5 or 10 for generated coin and tap tasks (10 when the goal was doubled); it chooses the
    /// reward and acts as a sanity check when resuming.
    /// </summary>
    int _goalRewardTier;
    RewardType _goalRewardType;
    /// <summary>
    /// Target BitMiner software version; the task is done when PanelMain's version is at least this
    /// value.
    /// </summary>
    float _goalVersion;
    System.Numerics.BigInteger _goalCoinAmt = 0; //goal for a coin task
    /// <summary>
    /// Payout values filled by RewardInfoSet from the row's reward code and read by CompleteTask to
    /// choose what to spawn.
    /// </summary>
    int _hbReward;
    int _coinBlast;
    private System.Numerics.BigInteger _biReward = 0;
   /// <summary>
   /// Position in the shuffled _randomTypes bag; SpawnRandomTaskActual advances it and wraps to 0
   /// with a reshuffle.
   /// </summary>
   int _currentRandomType;
    /// <summary>
    /// The member name is written into a generated row's reward code with ToString and matched back
    /// by string in RewardInfoSet, so renaming a member changes which reward is paid.
    /// </summary>
    public enum RewardType {
        none = 0,
        TapX1,
        TapX2,
        CoinBlast1,
        CoinBlast2
    }
    /// <summary>
    /// Tap multiplier of the active reward; when above zero CompleteTask offers a tap buff instead
    /// of coins.
    /// </summary>
    public static int _tapReward;
    /// <summary>
    /// Index of the last finished tutorial row, -1 when none; every gate in this class treats 4 or
    /// more as tutorial done.
    /// </summary>
    public static int _highestTaskCompleted = -1;
    /// <summary>
    /// Click tracker added to the object the hand points at; only one exists at a time.
    /// </summary>
    private TutorialClick _tutClick;
    /// <summary>
    /// True while AnimateTextCR is typing; a click clears it to show the full text instead of
    /// advancing the dialog.
    /// </summary>
    private bool _bAnimatingText;

    /// <summary>
    /// Shuffle bag of the six goal types generation draws from; coins and upgrade goals appear only
    /// in tutorial tasks.
    /// </summary>
    List<TaskGoalType> _randomTypes = new List<TaskGoalType>();
    /// <summary>
    /// Buttons that TutorialForceClickCR turned off, kept so TutorialResetButtons re-enables
    /// exactly those.
    /// </summary>
    List<UIButton> _lDisabledButtons = new List<UIButton>();

    void Awake() {
        // Set first so anything called below that reaches TaskSystem.Instance finds this object.
        Instance = this;

        //init the game database
        PanelMain.Instance.SettingsInit();

        _highestTaskCompleted = MySettings.Load(SaveKeys.highestTaskCompleted, -1);
        // The saved value is one below the running stage, so loading it and letting ProcessTask
        // add one resumes the same step: a task saved while on stage 1 stores 0 and returns to 1.
        _currentTaskStage = MySettings.Load(SaveKeys.taskStageCompleted, -1);
        // The task window starts hidden; WindowOn is the only place that turns it back on.
        _goParent.SetActive(false);
        _taskComplete.gameObject.SetActive(false);

        _randomTypes.Add(TaskGoalType.investment);
        _randomTypes.Add(TaskGoalType.bitminer);
        _randomTypes.Add(TaskGoalType.boxes);
        _randomTypes.Add(TaskGoalType.mineCoins);
        _randomTypes.Add(TaskGoalType.taps);
        _randomTypes.Add(TaskGoalType.hyperbits);

        _randomTypes.Shuffle();
    }

    /// <summary>
    /// Marks the tutorial done without the immediate CheckNextTask, then reloads the saved stage so
    /// a generated task saved before the change can be resumed by the one CheckNextTask call here.
    /// </summary>
    public void OnEraChange() {
        SkipTutorial();
        _currentTaskStage = MySettings.Load(SaveKeys.taskStageCompleted, -1);
        CheckNextTask();
    }

    void Start() {
    }

    /// <summary>
    /// Presses arriving before the idle timer passes GameVars.MinTimeIgnoreFastTaps are dropped, so
    /// rapid mining taps don't skip the task dialog.
    /// </summary>
    public void Event_OnPressDown() {
        if(PanelMain.Instance._timeIdleTimer > GameVars.MinTimeIgnoreFastTaps) {
            Click_Window();
        }
    }
    /// <summary>
    /// Dialog state machine: task and tutorial clicks advance the stage through ProcessTask;
    /// complete shows reward text 1 if the row has one, rewardtext shows text 2 if present, and any
    /// step with no further text calls CompleteTask; none ignores the click.
    /// </summary>
    public void Click_Window() {
        // The first click during typing only finishes the text, and the next click acts on the
        // state.
        if (_bAnimatingText) {
            _bAnimatingText = false;
            return;
        }
        SoundManager.PlaySound(SoundName.UIClickTap2, 1, 1);
        switch (_windowState) {
            case TaskWindowState.task:
            case TaskWindowState.tutorial:
                ProcessTask();
                break;
            case TaskWindowState.complete:
                if (string.IsNullOrEmpty(_currentTaskRow._rewardtext1) == false) {
                    ShowRewardText(_currentTaskRow._rewardtext1);
                }
                else {
                    CompleteTask();
                }                
                break;
            case TaskWindowState.rewardtext:
                if (string.IsNullOrEmpty(_currentTaskRow._rewardtext2) == false) {
                    ShowRewardText2(_currentTaskRow._rewardtext2);
                }
                else {
                    CompleteTask();
                }
                break;
            case TaskWindowState.rewardtext2:
                CompleteTask();                
                break;
        }
    }
    /// <summary>
    /// Idempotent: does nothing once the tutorial counter is 4 or more, so it is safe to call on
    /// every era change.
    /// </summary>
    public void SkipTutorial(bool bCheckNextTask = false) {
        if (_highestTaskCompleted >= 4) {
            return;
        }

        _highestTaskCompleted = 4;
        MySettings.Save(SaveKeys.highestTaskCompleted, _highestTaskCompleted);
        if (bCheckNextTask) {
            CheckNextTask(); //presumes VaultSystem.Unlock called first
        }
        // The argument tells PanelMain the tutorial was skipped rather than finished; CompleteTask
        // passes false at the same point.
        PanelMain.Instance.OnTutorialComplete(true);
    }

    /// <summary>
    /// Clears only the stage and the reward display; _highestTaskCompleted is left as it is.
    /// </summary>
    public void OnResetGame() {
        D.Log("Task Reset Game: Resetting Current Task");
        _currentTaskStage = -1;
        MySettings.Save(SaveKeys.taskStageCompleted, _currentTaskStage);
        RewardInfoReset();
    }
    /// <summary>
    /// With the stage at -1, the next CheckNextTask a second later does not resume the saved
    /// generated task but makes a new one, or restarts the current tutorial row at stage 0.
    /// </summary>
    public void SkipTask() {
        D.Log("Skipping Task");
        _currentTaskStage = -1;
        StartCoroutine(CheckNextTaskCR());
    }

    /// <summary>
    /// Each of these gates returns the same test, whether the counter has passed the last tutorial
    /// row.
    /// </summary>
    public bool AllowRandomEvents() {
        //return if they have advanced completely past the tutorial
        if (_highestTaskCompleted >= 4) {
            return true;
        }

        return false;
    }
    public bool AllowItems() {
        if (_highestTaskCompleted >= 4) {
            return true;
        }
        return false;
    }
    public bool isTutorialComplete() {
        //return if they have advanced completely past the tutorial
        if (_highestTaskCompleted >= 4) {
            return true;
        }
        return false;
    }

    public bool AllowDailySpin() {
        if (_highestTaskCompleted >= 4) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Finishes the active task: tweens the window away, bumps and saves the counters, pays the
    /// reward and schedules the next task. _goSpawnPoint, when given, is where the reward flies
    /// from.
    /// </summary>
    void CompleteTask(GameObject _goSpawnPoint = null) {
        AnimateOff();
        // Incrementing first means that finishing the fifth tutorial row (counter 3 to 4) triggers
        // OnTutorialComplete right below.
        _highestTaskCompleted++;
        D.Log("_highestTaskCompleted: " + _highestTaskCompleted);
        PanelMain.Instance._StatTasksCompleted++;
        MySettings.Save(SaveKeys.statTasksCompleted, PanelMain.Instance._StatTasksCompleted);
        if (_highestTaskCompleted == 4) {
            PanelMain.Instance.OnTutorialComplete(false);
        }
        MySettings.Save(SaveKeys.highestTaskCompleted, _highestTaskCompleted);
        // The stage is saved as -1 so a restart before the next task is spawned doesn't resume the
        // finished one.
        MySettings.Save(SaveKeys.taskStageCompleted, -1);
        GameObject goSpawnPoint;

        if(_goSpawnPoint != null) {
            goSpawnPoint = _goSpawnPoint;
        }
        else {
            goSpawnPoint = _goRewardSpawnPoint;
        }
        
        // Reward precedence is tap buff, then hyperbits, then a fixed coin amount, then a coin
        // blast; only one is paid.
        if (_tapReward > 0) {
            // Copied because the popup callback runs later, after RewardInfoReset or CheckNextTask
            // has zeroed the static _tapReward.
            int tapTempSave = _tapReward;
            string strDescription = string.Format("You will receive {0} TIMES your current Per Tap value for the next {1} seconds!", _tapReward
                , GameVars.TaskTapSeconds);
            SoundManager.PlaySound(SoundName.fanfare2, 1, 1);
            PopupWindow.Instance.Show(PopupWindowStyle.Reward, "TASK REWARD", strDescription
                , "IconEvent-TapSpeedUp", "SKIP", string.Empty, "START!"
                , (btnID, btnStr) => {
                    // Only the START button starts the buff; any other choice closes the popup
                    // with no reward.
                    if (btnID == 3) { //START
                        if (SmartPhone.Instance.isPhoneOpen) {
                            SmartPhone.Instance.ClosePhone();
                        }
                        PanelMain.Instance.BuffStartTap(GameVars.TaskTapSeconds, tapTempSave);
                    }
                });
        }
        else if (_hbReward > 0) {
            PanelMain.Instance.SpawnCoin( CoinSourceType.TaskComplete, PanelMain.SpawnMode.spawnHyperbit, _hbReward, goSpawnPoint, 0);
        }
        else if(_biReward > 0) {
            PanelMain.Instance.SpawnCoin(CoinSourceType.TaskComplete, PanelMain.SpawnMode.spawnCoinValue, 0, goSpawnPoint, _biReward);
        }
		// 'Default' reward type
		else {
            // Reached for CoinBlast codes and also when every reward field is zero, in which case
            // _coinBlast is 0.
            PanelMain.Instance.SpawnCoin(CoinSourceType.TaskComplete, PanelMain.SpawnMode.spawnCoins, _coinBlast, goSpawnPoint, 0);
        }

        _currentTaskStage = -1;
        // When called from OnCollect the reward labels are left as they are here; CheckNextTask
        // resets them a second later anyway.
        if (_goSpawnPoint == null) {
            RewardInfoReset();
        }

        // A counter of 2 means the third tutorial row just finished; the window is cleared and the
        // push prompt is shown before the next task, which waits 2 s if the callback result is 1
        // and 1 s otherwise.
        if(_highestTaskCompleted == 2) {
            ResetTask();
            AppFreeStuff.Instance.StartPushEnable((result) => {
                if (result == 1) {
                    StartCoroutine(CheckNextTaskCR(2));
                }
                else {
                    StartCoroutine(CheckNextTaskCR());
                }
            });
        } else {
            StartCoroutine(CheckNextTaskCR());
        }
    }

	/// <summary>
	/// Resets the task system.
	/// </summary>
    void ResetTask() {
        // Clears the reward fields and dialog state but leaves the stage and counters untouched.
        RewardInfoReset();
        _windowState = TaskWindowState.none;
    }

    /// <summary>
    /// The delay, 1 s by default, lets the AnimateOff tween finish before the next task opens its
    /// window.
    /// </summary>
    IEnumerator CheckNextTaskCR(float delay = 1f) {
        yield return new WaitForSeconds(delay);
        CheckNextTask();
    }

    /// <summary>
    /// Entry point for picking the next task. Below 4 it loads tutorial row _highestTaskCompleted +
    /// 1, so -1 gives row 0 and 3 gives row 4; from 4 on it resumes or generates a random task.
    /// </summary>
    public void CheckNextTask() {
        RewardInfoReset();
        _windowState = TaskWindowState.none;

        if(_highestTaskCompleted >= 4) { //disable hardcoded tasks here
            SpawnRandomTask();
        }
        else {
            _currentTaskRow = GoogleFu.DB_Tasks.Instance.Rows[_highestTaskCompleted + 1];
            _currentTaskID = int.Parse(_currentTaskRow._id);
            ProcessTask();
        }
    }

    /// <summary>
    /// Scales a goal to the player's progress: takes the level of the last owned investment minus
    /// one, or the BitMiner version if higher, divides it by 10 and caps the factor at 1. Example:
    /// last owned investment at level 4 gives 3, version 1.3 keeps 3, so a 25 goal becomes 7.5.
    /// </summary>
    double ScaleTask(double dMaxAt10) {
        InvestmentEntry ieFirst = null;
        // The loop keeps overwriting, so it ends on the last owned entry in list order.
        foreach(InvestmentEntry ie in GameDB.Instance._dbInvestments) {
            if(ie.qty > 0) {
                ieFirst = ie;
            }
        }

        int iInv = 0;
        if(ieFirst != null) {
            iInv = ieFirst.level - 1;
        }
        
        double highestLevel = Math.Max(iInv, PanelMain.Instance._softwareVersion.Version);
        double dFactor = highestLevel / 10.0d;

        if(dFactor>=1.0d) {
            return dMaxAt10;
        }

        return dMaxAt10 * dFactor;
    }

    /// <summary>
    /// With bResume the fields were already loaded by SpawnRandomTask and are only checked;
    /// otherwise a new box goal is rolled. Both paths end by rebuilding the row, saving and
    /// starting it.
    /// </summary>
    void SpawnBoxTask( bool bResume ) {
        if( bResume ) {
            // A missing or corrupt save leaves these fields at -1, which sends the player to a
            // fresh random task instead.
            if(_goalTotal < 1 || _goalTotalBig < 1) {
                D.Log("TASKBox: Error Resuming, Resetting");
                _currentTaskStage = -1;
                StartCoroutine(SpawnRandomTaskCR());
                return;
            }
        } else {
            _goalType = TaskGoalType.boxes;

            // Example: a factor of 0.3 gives 7.5, which Math.Round turns into 8 (ties go to the
            // even number); at full scale 25 there is a 50% chance of 50 instead.
            _goalTotal = (int)Math.Round(ScaleTask(25.0d));
            if (_goalTotal==25 && UnityEngine.Random.Range(0,2)==1) {
                _goalTotal = 50;
            }
            _goalTotalBig = PanelMain.Instance._StatBoxesOpen + _goalTotal;
        }
        

        // The reward is rolled only for new tasks; SpawnRandomTaskActual sets it to none first,
        // and a resumed task keeps its saved type.
        if (_goalRewardType == RewardType.none) {
            if (_goalTotal > 25) {
                _goalRewardType = RewardType.CoinBlast2;
            }
            else {
                _goalRewardType = RewardType.CoinBlast1;
            }

            _goalRewardType = CheckTapBuffReward(_goalRewardType);
        }

        // Debug option that makes the task finish after one more box.
        if (GameVars.Instance.DebugFastTasks && bResume==false) {
            _goalTotalBig = PanelMain.Instance._StatBoxesOpen + 1;
        }
        string strDescription = string.Format("Open {0} Boxes", _goalTotal);
        // ID "100" routes ProcessTask to StartGeneratedTask; the reward code is the RewardType
        // name, which RewardInfoSet matches back.
        _currentTaskRow = new GoogleFu.DB_TasksRow("100",
            strDescription,
            _goalRewardType.ToString(), //reward code
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
            );
        _currentTaskID = int.Parse(_currentTaskRow._id); //set this after
        SaveGeneratedTask();

        //kick off the new task
        ProcessTask();
    }

    /// <summary>
    /// BitMiner goal: reach the software version 1 or 2 entries above the current one.
    /// </summary>
    void SpawnBitminerTask( bool bResume ) {
        if (bResume) {
            if(_goalVersion<1 || _goalTotal<1) {
                D.Log("TASKVer: Error Resuming, Resetting");
                _currentTaskStage = -1;
                StartCoroutine(SpawnRandomTaskCR());
                return;
            }
        } else {
            switch (UnityEngine.Random.Range(0, 2)) {
                case 0: _goalTotal = 1; break;
                case 1: _goalTotal = 2; break;
            }
            
            PanelMain pm = PanelMain.Instance;


            // Caps the step to the versions that remain: with 10 versions and current id 8 the cap
            // is 10-8-1 = 1, and at id 9 it is 0, which takes the reset branch.
            _goalTotal = Mathf.Min(_goalTotal, pm._ControllerGameDB._dbVersions.Count - pm._softwareVersion.id - 1);
            if(_goalTotal<1 || pm._softwareVersion.id+_goalTotal >= pm._ControllerGameDB._dbVersions.Count) { //extra check to make sure we dont need this task
                D.Log("TASKS: highest version already owned, resetting");
                _currentTaskStage = -1;
                StartCoroutine(SpawnRandomTaskCR());
                return;
            }

            // The goal is stored as the version number, not the index, and CheckTaskComplete
            // compares PanelMain's version against it.
            SoftwareEntry se = pm._ControllerGameDB._dbVersions[pm._softwareVersion.id + _goalTotal];
            _goalVersion = se.Version;
            _goalType = TaskGoalType.bitminer;
        }

        if (_goalRewardType==RewardType.none) {
            switch(_goalTotal) {
                case 1:
                    _goalRewardType = RewardType.CoinBlast1;
                    break;
                case 2:
                    _goalRewardType = RewardType.CoinBlast2;
                    break;
                case 3:
                    _goalRewardType = RewardType.CoinBlast2;
                    break;
            }

            _goalRewardType = CheckTapBuffReward(_goalRewardType);
        }

        string strDescription = string.Format("Upgrade BitMiner to v.{0:F1}", _goalVersion);
        
        _currentTaskRow = new GoogleFu.DB_TasksRow("100",
            strDescription,
            _goalRewardType.ToString(), //reward code
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
            );
        _currentTaskID = int.Parse(_currentTaskRow._id); //set this after
        SaveGeneratedTask();

        //kick off the new task
        ProcessTask();
    }

    /// <summary>
    /// Mined-coins goal: a number of current taps' worth of coins, counted in _biTapTaskValue from
    /// zero at spawn.
    /// </summary>
    void SpawnMineCoinTask(bool bResume) {
        if (bResume) {
            // A resume with no coin amount or tier falls back to a fresh random task.
            if(_goalCoinAmt<1 || _goalRewardTier<1) {
                D.Log("TASKVer: Error Resuming, Resetting");
                _currentTaskStage = -1;
                StartCoroutine(SpawnRandomTaskCR());
                return;
            }
        } else {
            //reworked for difficulty
            int iEra = 7;

            _goalRewardTier = 5;
			// 5 * 60 * 7 = 2100 taps' worth at full scale; at a factor of 0.3 that is 630, and at
			// full scale a 50% roll doubles it to 4200 with tier 10.
			long lFullGoal = _goalRewardTier * 60 * iEra; //how much we would need at 1:1
            int iBtc = (int)Math.Round(ScaleTask(lFullGoal)); //scaled goal amount

            if (iBtc==lFullGoal && UnityEngine.Random.Range(0,2)==1) {
                iBtc *= 2;
                _goalRewardTier = 10;
            }
            
            // The float tap value is used while it is positive, otherwise the BigInteger one;
            // converting the product to BigInteger drops any fraction.
            if (PanelMain.Instance._fTapValue > 0) {
                _goalCoinAmt = new BigInteger(PanelMain.Instance._fTapValue * iBtc);
            }
            else {
                _goalCoinAmt = PanelMain.Instance._biTapValue * iBtc;
            }
            // Progress counter is zeroed here, so only coins mined after the spawn count toward
            // the goal.
            PanelMain.Instance._biTapTaskValue = 0;
            _goalType = TaskGoalType.mineCoins;
        }


        if (_goalRewardType == RewardType.none) {
            switch (_goalRewardTier) {
                case 5:
                    _goalRewardType = RewardType.CoinBlast1;
                    break;
                case 10:
                    _goalRewardType = RewardType.CoinBlast2;
                    break;
            }
            
            _goalRewardType = CheckTapBuffReward(_goalRewardType);
        }

        if (GameVars.Instance.DebugFastTasks && bResume == false) {
            // Debug option that starts the task at 90% of the goal.
            PanelMain.Instance._biTapTaskValue = (_goalCoinAmt/10)*9; //90%
        }
        string strDescription = string.Format("Mine {0} Bitcoins", QuameFen.SizeSuffixBig(_goalCoinAmt));

        _currentTaskRow = new GoogleFu.DB_TasksRow("100",
            strDescription,
            _goalRewardType.ToString(), //reward code
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
            );
        _currentTaskID = int.Parse(_currentTaskRow._id); //set this after
        SaveGeneratedTask();

        //kick off the new task
        ProcessTask();
    }

    /// <summary>
    /// Spawns the tap task based on RT
    /// </summary>
    /// <param name="bResume">If set to <c>true</c>, loads current task from settings</param>
    void SpawnTapTask(bool bResume) {
        // Guard for a resumed tap task: the target, goal and tier must all have been saved.
        if (bResume) {
            if(_goalTotalBig < 1 || _goalTotal < 1 || _goalRewardTier<1) {
                D.Log("TASKVer: Error Resuming, Resetting");
                _currentTaskStage = -1;
                StartCoroutine(SpawnRandomTaskCR());
                return;
            }
        } else {
            //TAP TPS King
            int iEra = 7;
            _goalRewardTier = 5;
			// Same 2100 base as the coin task, scaled the same way and doubled to 4200 with tier
			// 10 on a 50% roll at full scale.
			long lFullGoal = (_goalRewardTier * 60) * iEra;

            _goalTotal = (int)Math.Round(ScaleTask(lFullGoal));

            if (_goalTotal == lFullGoal && UnityEngine.Random.Range(0, 2) == 1) {
                _goalTotal *= 2;
                _goalRewardTier = 10;
            } 

            // Target in all-time taps; progress is the distance from this value.
            _goalTotalBig = PanelMain.Instance._StatMiningTapsAllTime + _goalTotal;
            _goalType = TaskGoalType.taps;
        }



        if (_goalRewardType==RewardType.none) {
            switch(_goalRewardTier) {
                case 5:
                    _goalRewardType = RewardType.CoinBlast1;
                    break;
                case 10:
                    _goalRewardType = RewardType.CoinBlast2;
                    break;
            }

            _goalRewardType = CheckTapBuffReward(_goalRewardType);
        }

        string strDescription = string.Format("Tap {0:N0} Times", _goalTotal);

        if (GameVars.Instance.DebugFastTasks && bResume == false) {
            // Debug option: only 100 more taps are needed, while the description still shows the
            // rolled goal.
            _goalTotalBig = PanelMain.Instance._StatMiningTapsAllTime + 100;
        }
        _currentTaskRow = new GoogleFu.DB_TasksRow("100",
            strDescription,
            _goalRewardType.ToString(), //reward code
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
            );
        _currentTaskID = int.Parse(_currentTaskRow._id); //set this after
        SaveGeneratedTask();

        //kick off the new task
        ProcessTask();
    }

	/// <summary>
	/// Spawns the task reset. The relevant task type with 'spawnRandomTask = false' else, pass that bool
	/// </summary>
	/// <param name="reason">Reason.</param>
	void SpawnTaskReset( string reason ) {
        // Shared failure path: clearing the stage stops the retry from resuming the broken task.
        D.Log("TASKS: {0}, resetting", reason);
        _currentTaskStage = -1;
        StartCoroutine(SpawnRandomTaskCR());
    }

    /// <summary>
    /// Hyperbit goal: unbox a scaled number of hyperbits, limited by how many can still be gained
    /// before the cap.
    /// </summary>
    void SpawnHyperbitTask(bool bResume) {
        if (bResume) {
            if(_goalTotalBig < 1 || _goalTotal < 1) {
                SpawnTaskReset("Error resuming Hb Task");
                return;
            }
        } else {
            //2x4 random
            switch (UnityEngine.Random.Range(0, 2)) {
                case 0: _goalTotal = 4; break;
                case 1: _goalTotal = 8; break;
            }

            //check to be sure we actually need this, they may have used huge hb values to get here
            int iLeftToSpend = (int)(PanelMain.Instance._lHBCap - PanelMain.Instance._lHBCurrent);

            _goalTotal = (int)Math.Ceiling(ScaleTask(4.0d)); //will produce 1,2,3,4
            // Example: a full-scale 4 can roll up to 8, and with only 5 left to spend it is cut to
            // 5, which still counts as the high reward because it is above 4.
            if (_goalTotal==4 && UnityEngine.Random.Range(0,2)==1) {
                _goalTotal *= 2;
            }
            
            _goalTotal = Math.Min(_goalTotal, iLeftToSpend); //constrain to left amount

            // At the cap no hyperbit goal is possible, so another type is rolled.
            if (_goalTotal < 1) {
                SpawnTaskReset("Not enough Hb left");
                return;
            }

            _goalTotalBig = PanelMain.Instance._StatUnboxedHbAllTime + _goalTotal;
            _goalType = TaskGoalType.hyperbits;
        }

        if (_goalRewardType==RewardType.none) {
            if (_goalTotal > 4) {
                _goalRewardType = RewardType.CoinBlast2;
            }
            else {
                _goalRewardType = RewardType.CoinBlast1;
            }

            _goalRewardType = CheckTapBuffReward(_goalRewardType);
        }

        string strDescription = string.Format("Unbox {0:N0} Hyperbits", _goalTotal);

        if (GameVars.Instance.DebugFastTasks && bResume == false) {
            _goalTotalBig = PanelMain.Instance._StatUnboxedHbAllTime + 1;
        }
        _currentTaskRow = new GoogleFu.DB_TasksRow("100",
            strDescription,
            _goalRewardType.ToString(), //reward code
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
            );
        _currentTaskID = int.Parse(_currentTaskRow._id); //set this after
        SaveGeneratedTask();

        //kick off the new task
        ProcessTask();
    }

    /// <summary>
    /// Investment goal: own 2, 4 or 6 of a chosen investment, either the highest one owned or the
    /// next one in the list.
    /// </summary>
    void SpawnInvestmentTask(bool bResume) {
        if( bResume ) {
            // A resumed investment task needs the goal entry, restored from its saved level, and a
            // count.
            if(_ieGoal==null || _goalTotal<1) {
                D.Log("TASKInv: Error Resuming, Resetting");
                _currentTaskStage = -1;
                StartCoroutine(SpawnRandomTaskCR());
                return;
            }
        }
        else {
            _ieGoal = null;
            
            //check for investments past the first
            InvestmentEntry ie = null;
            // Keeps the last entry in list order that has qty above zero.
            foreach (InvestmentEntry ieCheck in GameDB.Instance._dbInvestments) {
                if(ieCheck.qty>0) {
                    ie = ieCheck;
                }
            }
            if(ie==null) { //at tut they have none owned, so start there
                ie = GameDB.Instance._dbInvestments[0];
            }

            // Range(0, 5) gives 0 to 4, so 2 and 4 each have a 2/5 chance and 6 has 1/5.
            switch (UnityEngine.Random.Range(0, 5)) {                
                case 0:
                case 1: _goalTotal = 2; break; 
                case 2:
                case 3: _goalTotal = 4; break; 
                case 4: _goalTotal = 6; break;
            }
            
            // Only reachable through the fallback above, when nothing is owned, so the first
            // investment becomes the goal.
            if (ie.qty < 1) { //one investment is not owned, force this to spawn
                _ieGoal = ie;
            }

            // These two checks keep the goal on the current investment when the player holds few
            // of it and the roll is high.
            if (_ieGoal==null && ie.qty<=2 && _goalTotal>=4) { //forcing to grab from next gen
                _ieGoal = ie;
            }

            if (_ieGoal==null && ie.qty<=4 && _goalTotal>=6) { //forcing to grab from next gen
                _ieGoal = ie;
            }

            if (_ieGoal == null) { //no gen forced, we have all and are going for all next gen
				_ieGoal = ie;
				// Levels are one above list indexes, so indexing by level picks the next entry;
				// the last entry has nowhere to go and the task is rerolled.
				if (_ieGoal.level < GameDB.Instance._dbInvestments.Count) {
					_ieGoal = GameDB.Instance._dbInvestments[_ieGoal.level];
				}
				else {
					D.Log("TASKS: highest investment already owned, resetting");
					_currentTaskStage = -1;
					StartCoroutine(SpawnRandomTaskCR());
					return;
				}
			}
            
            
            
            D.Log("Goal Investment: {0} Qty: {1} Goal: {2}", _ieGoal.name, _ieGoal.qty, _goalTotal);
            _goalType = TaskGoalType.investment;
        }
        


        // A count of 6 matches no case, so the type stays none and CheckTapBuffReward leaves it
        // none.
        if (_goalRewardType==RewardType.none) {
            switch(_goalTotal) {
                case 2:
                    _goalRewardType = RewardType.CoinBlast1;
                    break;
                case 4:
                    _goalRewardType = RewardType.CoinBlast2;
                    break;
            }

            _goalRewardType = CheckTapBuffReward(_goalRewardType);            
        }

        string strDescription = string.Format("Own {0}\n{1}\nInvestments", _goalTotal, _ieGoal.name);
        // The count-6 task gets a row with an empty reward code and "2" in another column, while
        // counts 2 and 4 carry the reward type name.
        if (_goalTotal > 4) {
            _currentTaskRow = new GoogleFu.DB_TasksRow("100",
            strDescription,
            string.Empty, //reward code
            "2",
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
            );
        }
        else {
            _currentTaskRow = new GoogleFu.DB_TasksRow("100",
            strDescription,
            _goalRewardType.ToString(), //reward code
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
            );
        }
        
        _currentTaskID = int.Parse(_currentTaskRow._id); //set this after
        SaveGeneratedTask();

        //kick off the new task
        ProcessTask();
    }

    /// <summary>
    /// One chance in five (Range returns 0 to 4) turns a coin-blast reward into the matching tap
    /// buff; any other type passes through unchanged.
    /// </summary>
    RewardType CheckTapBuffReward(RewardType type) {
        if(UnityEngine.Random.Range(0, 5)==1) {
            switch (type) {
                case RewardType.CoinBlast1:
                    return RewardType.TapX1;
                case RewardType.CoinBlast2:
                    return RewardType.TapX2;
            }
        }
        return type;
    }

    /// <summary>
    /// The short delay runs the spawn outside the Spawn method that failed, after it has returned.
    /// </summary>
    IEnumerator SpawnRandomTaskCR() {
        yield return new WaitForSeconds(0.1f);
        SpawnRandomTask();
    }

    /// <summary>
    /// Resumes a saved generated task when a stage is stored, otherwise clears the goal and lets
    /// CheckNeedNewTask create a new one.
    /// </summary>
    void SpawnRandomTask() {
        _windowState = TaskWindowState.none;

        _goalType = (TaskGoalType)MySettings.Load(SaveKeys.taskGenType, 0);

        //check for a current continuation of a task to resume
        if ( _currentTaskStage >= 0 && _goalType != TaskGoalType.none) {
            // The save stores the investment's level; level n maps back to index n-1, and an
            // out-of-range value leaves _ieGoal as it was.
            int iItem = MySettings.Load(SaveKeys.taskGenGoalItem, -1);
            if (iItem >= 1 && iItem <= GameDB.Instance._dbInvestments.Count) {
                _ieGoal = GameDB.Instance._dbInvestments[iItem - 1];
            }
            _goalTotal = MySettings.Load(SaveKeys.taskGenGoalTotal, -1);
            // The long default makes the load read the value as a long, matching how
            // SaveGeneratedTask stored it.
            _goalTotalBig = MySettings.Load(SaveKeys.taskGenGoalTotalBig, -1L);
            _goalVersion = MySettings.Load(SaveKeys.taskGenGoalVersion, -1.0f);
            _goalRewardTier = MySettings.Load(SaveKeys.taskGenGoalReward, -1);
            _goalRewardType = (RewardType)MySettings.Load(SaveKeys.taskGenGoalRewardType, 0);
            _goalCoinAmt = 0; //temporary, need new var
            _goalCoinAmt = MySettings.Load(SaveKeys.taskGenGoalCoinTotal, _goalCoinAmt);

            switch (_goalType) {
                case TaskGoalType.investment:
                    SpawnInvestmentTask(true);
                    break;
                case TaskGoalType.boxes:
                    SpawnBoxTask(true);
                    break;
                case TaskGoalType.bitminer:
                    SpawnBitminerTask(true);
                    break;
                case TaskGoalType.mineCoins:
                    SpawnMineCoinTask(true);
                    break;
                case TaskGoalType.hyperbits:
                    SpawnHyperbitTask(true);
                    break;
                case TaskGoalType.taps:
                    SpawnTapTask(true);
                    break;
            }
            // A resume never falls through to new-task creation, even if the resume guard fails;
            // that path retries on its own through SpawnRandomTaskCR.
            return;
        }
        
        _goalType = TaskGoalType.none;

        //only make a new one if the player is on the generator window
        if (AppTasks.Instance.gameObject.activeInHierarchy) {
            // Both branches reach CheckNeedNewTask; the visible path also refreshes the app labels
            // and the complete mode.
            OnTaskWindowVisible();
        }
        else {
            CheckNeedNewTask();
        }




        
    }


    /// <summary>
    /// only ever called from Call Generator or UI tasks API
    /// </summary>
    public void SpawnRandomTaskActual() {
        D.Log("SpawnRandomTaskActual");
        _goalType = TaskGoalType.none;

        // The last saved type is skipped so the same goal type never appears twice in a row; with
        // six distinct types in the bag the loop always ends.
        TaskGoalType typeCheck;
        TaskGoalType typeOld = (TaskGoalType)MySettings.Load(SaveKeys.taskGenType, 0);
        do {
            typeCheck = _randomTypes[_currentRandomType++];
            if(_currentRandomType >= _randomTypes.Count) {
                _currentRandomType = 0;
                _randomTypes.Shuffle();
            }
        } while (typeCheck == typeOld);

        // Saved before spawning so a failed spawn still counts as the previous type for the next
        // draw.
        MySettings.Save(SaveKeys.taskGenType, (int)typeCheck);
        // Forces each Spawn method to roll a fresh reward instead of reusing one from the last
        // task.
        _goalRewardType = RewardType.none;
        switch (typeCheck) {
            case TaskGoalType.investment:
                SpawnInvestmentTask(false);
                break;
            case TaskGoalType.boxes:
                SpawnBoxTask(false);
                break;
            case TaskGoalType.bitminer:
                SpawnBitminerTask(false);
                break;
            case TaskGoalType.mineCoins:
                SpawnMineCoinTask(false);
                break;
            case TaskGoalType.taps:
                SpawnTapTask(false);
                break;
            case TaskGoalType.hyperbits:
                SpawnHyperbitTask(false);
                break;
        }

        // A Spawn method that failed has set the stage to -1 and scheduled a retry, so the stage
        // isn't touched here.
        if (_currentTaskStage < 0) {
            return;
        }
        // ProcessTask left the new task at stage 0; jumping to 2 (saved as 1) means a restart
        // resumes it straight to stage 2, where StartGeneratedTask only resets the objects.
        _currentTaskStage = 2;
        MySettings.Save(SaveKeys.taskStageCompleted, _currentTaskStage - 1);
    }





    public void CheckNeedNewTask() {
        //spawn a new random task if there is not one left over
        if (_goalType == TaskGoalType.none) {
            // Guarded so an existing goal, including one waiting to be collected, is never
            // replaced.
            SpawnRandomTaskActual();
        }
    }

	/// <summary>
	/// Used only for Investment Call Type
	/// </summary>
    public void OnTaskWindowVisible() {

        //sync it once at least
        RewardInfoSync();

        // During the tutorial the app never shows the collect mode and no random task is
        // generated.
        if (_highestTaskCompleted < 4) {
            //switch back to normal mode
            AppTasks.Instance.SetCompleteMode(false);
            return;
        }

        CheckNeedNewTask();

        // Complete mode is shown while a finished generated task waits for collection.
        if( _windowState == TaskWindowState.complete) {
            AppTasks.Instance.SetCompleteMode(true);
        }
        else {
            AppTasks.Instance.SetCompleteMode(false);
        }
    }

    public void OnCollect() {
        // The skip button is passed as the spawn point, so the reward flies from the app and
        // CompleteTask leaves the reward labels as they are.
        CompleteTask(AppTasks.Instance._SkipButton.gameObject);
    }

    public void BadgeEnable(bool enable) { //not needed for new ones atm
    }

    /// <summary>
    /// Saves every goal field whatever the type; each resume path checks only the fields its own
    /// type uses.
    /// </summary>
    void SaveGeneratedTask() {
        MySettings.Save(SaveKeys.taskGenType, (int)_goalType);
        if (_ieGoal != null) {
            // Stores the level rather than the list index; SpawnRandomTask subtracts one when
            // reading it back.
            MySettings.Save(SaveKeys.taskGenGoalItem, _ieGoal.level);
        }
        else {
            MySettings.Save(SaveKeys.taskGenGoalItem, -1);
        }
        MySettings.Save(SaveKeys.taskGenGoalTotal, _goalTotal);
        MySettings.Save(SaveKeys.taskGenGoalTotalBig, _goalTotalBig);
        MySettings.Save(SaveKeys.taskGenGoalVersion, _goalVersion);
        MySettings.Save(SaveKeys.taskGenGoalCoinTotal, _goalCoinAmt);
        MySettings.Save(SaveKeys.taskGenGoalReward, _goalRewardTier);
        MySettings.Save(SaveKeys.taskGenGoalRewardType, (int)_goalRewardType);
    }
    void ProcessTask() { //kickstart first state of the task from stored or not continued task
        // The reward display is rebuilt from _currentTaskRow on every step, so the row must be set
        // before this call.
        RewardInfoSet();

        _currentTaskStage++;
        // Saves the stage that was just completed, so with stage 1 starting, 0 is stored and a
        // reload resumes at 1.
        MySettings.Save(SaveKeys.taskStageCompleted, _currentTaskStage - 1);

        // Only these IDs have step handlers; any other ID only updates the reward display and the
        // stage.
        switch (_currentTaskID) {
            case 0:
                StartTask_0();
                break;
            case 5:
                StartTask_5();
                break;
            case 10:
                StartTask_10();
                break;
            case 15:
                StartTask_15();
                break;
            case 20:
                StartTask_20();
                break;
            case 100: //saved random task
                StartGeneratedTask();
                break;
        }
    }
    
    /// <summary>
    /// Returns false while any dialog state is set, so a task can't complete twice or in the middle
    /// of the dialog; each goal type compares one live counter with its target.
    /// </summary>
    public bool CheckTaskComplete() {
        if(_windowState != TaskWindowState.none) {
            return false;
        }

        PanelMain pm = PanelMain.Instance;

        switch (_goalType) {
            case TaskGoalType.bitminer:
                // Both values are version numbers, so reaching 1.3 or anything higher finishes the
                // task.
                if (pm._softwareVersion.Version >= _goalVersion) {
                    ShowComplete();
                    return true;
                }
                break;
            case TaskGoalType.coins: //coin net worth
                // The tutorial coin goals compare the player's current balance, so spending can
                // undo progress.
                if (pm._currentBTC >= _goalCoinAmt) {
                    ShowComplete();
                    return true;
                }
                break;
            case TaskGoalType.mineCoins:
                if (pm._biTapTaskValue >= _goalCoinAmt) {
                    ShowComplete();
                    return true;
                }
                break;
            case TaskGoalType.investment:
                // _ieGoal is always set for investment and upgrade goals, by StartTask_5,
                // StartTask_10 or SpawnInvestmentTask.
                if (_ieGoal.qty >= _goalTotal) {
                    ShowComplete();
                    return true;
                }
                break;
            case TaskGoalType.upgrade:
                if (_ieGoal.offlineLevel >= _goalTotal) {
                    ShowComplete();
                    return true;
                }
                break;
            case TaskGoalType.boxes:
                if(pm._StatBoxesOpen>=_goalTotalBig) {
                    ShowComplete();
                    return true;
                }
                break;
            case TaskGoalType.taps:
                if (pm._StatMiningTapsAllTime >= _goalTotalBig) {
                    ShowComplete();
                    return true;
                }
                break;
            case TaskGoalType.hyperbits:
                if (pm._StatUnboxedHbAllTime >= _goalTotalBig) {
                    ShowComplete();
                    return true;
                }
                break;
        }


        return false;
    }


    /// <summary>
    /// Refreshes the collect button and the task status line from the current goal; both are
    /// changed only when different.
    /// </summary>
    public void SetMainTaskStatus() {

        //show buttons and text
        if( _windowState == TaskWindowState.complete && _highestTaskCompleted >= 4 
            && PanelMain.Instance._currentTapBuff == BuffTapType.none ) {

            //optimization to not send 60fps SetActive notices
            if (_taskComplete.gameObject.activeSelf == false) {
                _taskComplete.gameObject.SetActive(true);
            }
        }
        else {
            if (_taskComplete.gameObject.activeSelf) {
                _taskComplete.gameObject.SetActive(false);
            }
        }


        string strReward = string.Empty;

        // A finished generated task leaves the status empty and relies on the collect button
        // instead.
        if( _windowState == TaskWindowState.complete) {
            if( _highestTaskCompleted < 4) {
                strReward = string.Format("Task Complete!");
            }
            else {

            }
        }
        else {
            switch (_goalType) {
                case TaskGoalType.none:
                    strReward = string.Empty;
                    break;
                case TaskGoalType.boxes:
                    long lBoxLeft = _goalTotalBig - PanelMain.Instance._StatBoxesOpen;
                    if (lBoxLeft < 0) {
                        lBoxLeft = 0; //range protection
                    }
                    // Remaining amounts are clamped at 0 and use the singular for 1 or less, so an
                    // exceeded goal reads "0 Box Left".
                    if (lBoxLeft > 1) {
                        strReward = string.Format("Task:\n{0} Boxes Left", lBoxLeft);
                    }
                    else {
                        strReward = string.Format("Task:\n{0} Box Left", lBoxLeft);
                    }
                    break;
                case TaskGoalType.taps:
                    long lTapLeft = _goalTotalBig - PanelMain.Instance._StatMiningTapsAllTime;
                    if (lTapLeft < 0) {
                        lTapLeft = 0; //range protection
                    }
                    if (lTapLeft > 1) {
                        strReward = string.Format("Task:\n{0:N0} Taps Left", lTapLeft);
                    }
                    else {
                        strReward = string.Format("Task:\n{0:N0} Tap Left", lTapLeft);
                    }
                    break;
                case TaskGoalType.mineCoins:
                    System.Numerics.BigInteger lCoinLeft = _goalCoinAmt - PanelMain.Instance._biTapTaskValue;
                    if (lCoinLeft < 0) {
                        lCoinLeft = 0; //range protection
                    }
                    if (lCoinLeft > 1) {
                        // Coin amounts go through SizeSuffixBig with two decimals.
                        strReward = string.Format("Task:\n{0} Bitcoins Left", QuameFen.SizeSuffixBig(lCoinLeft, "{0:0.00}"));
                    }
                    else {
                        strReward = string.Format("Task:\n{0} Bitcoin Left", QuameFen.SizeSuffixBig(lCoinLeft, "{0:0.00}"));
                    }
                    break;
                case TaskGoalType.hyperbits:
                    long lHBLeft = _goalTotalBig - PanelMain.Instance._StatUnboxedHbAllTime;
                    if (lHBLeft < 0) {
                        lHBLeft = 0; //range protection
                    }
                    if (lHBLeft > 1) {
                        strReward = string.Format("Task:\n{0} Hyperbits Left", lHBLeft);
                    }
                    else {
                        strReward = string.Format("Task:\n{0} Hyperbit Left", lHBLeft);
                    }
                    break;
                case TaskGoalType.investment:
                    if (_ieGoal != null) {
                        int iLeft = _goalTotal - _ieGoal.qty;
                        if (iLeft < 0) {
                            iLeft = 0; //range protection
                        }
                        strReward = string.Format("Task:\n{0} {1} Left", iLeft, _ieGoal.name);
                    }
                    break;
                default:
                    // Coin, upgrade and BitMiner goals show the task description on one line.
                    strReward = string.Format("Task:\n{0}", _LabelTask.text.Replace("\n", " "));
                    break;

            }
        }

        if (PanelMain.Instance._LabelTaskStatus.text!=strReward) {
            PanelMain.Instance._LabelTaskStatus.text = strReward;
        }
    }

    /// <summary>
    /// Points the hand at one target and calls aDone when it is clicked; tutorial steps chain these
    /// through nested callbacks.
    /// </summary>
    public void TutorialForceClick( TutorialClickButton clickButton, UIBasicSprite.Flip flip, Action aDone ) {
        StartCoroutine(TutorialForceClickCR( clickButton, flip, aDone ));
    }
    IEnumerator TutorialForceClickCR(TutorialClickButton clickButton, UIBasicSprite.Flip flip, Action aDone) {
        // Auto tapping is stopped so it doesn't click through the guided step.
        CoinSpawnCollider.StopAutoTap();

        // A previous target is removed and its disabled buttons restored before a new one is set
        // up.
        if(_tutClick != null) {
            Destroy(_tutClick);
            _tutClick = null;
            TutorialResetButtons();
        }

        GameObject goClick = null;

        switch (clickButton) {
            //buttons
            case TutorialClickButton.AppInvestments:
                SmartPhone.Instance.AppClose();
                goClick = _tutorialInvestmentsApp;
                break;
            case TutorialClickButton.AppUpgrades:
                SmartPhone.Instance.AppClose();
                goClick = _tutorialUpgradesApp;
                break;
            case TutorialClickButton.BitMiner:
                goClick = _tutorialUpgradesBitminer;
                break;
            case TutorialClickButton.BitMinerUpgrade:
                goClick = _tutorialUpgradesUpgrade;
                break;
            case TutorialClickButton.InvBuy:
                goClick = _tutorialInvestmentsBuy;
                break;
            case TutorialClickButton.InvUpgrade:
                goClick = _tutorialInvestmentsUpgrade;
                break;
            case TutorialClickButton.LotteryTickets:
                goClick = AppInvestments.Instance.menuItems[0].gameObject;
                break;
            case TutorialClickButton.SmartPhone:
                // With the phone already open this step is skipped: aDone runs at once so the
                // chain moves on, and no hand is shown.
                if (SmartPhone.Instance.isPhoneOpen) {
                    aDone();
                    yield break;
                }
                goClick = SmartPhone.Instance.goPhoneButton;
                break;
            case TutorialClickButton.TaskWindow:
                goClick = _sprBG.gameObject;
                break;
        }

        
        // The task window target skips the lockdown and points at the window at once.
        if( clickButton != TutorialClickButton.TaskWindow) {
            //theres a bug with lottery close, clicking too fast breaks the.. scroll view somehow... double close...?
            //so insted of diabling scroll view, just disable all buttons in the entire panel except for the one we want

            //must diable THIS component or it does weird shit, lets say an animation is running, it will disable itself then the
            //component disable/enable will happen on the same frame so the animation never resets back to normal
            UIButton btnClick = goClick.GetComponent<UIButton>();
            // The target is disabled too until after the wait, then re-enabled.
            btnClick.enabled = false;

            _lDisabledButtons.Clear();

            // Includes inactive objects; only the enabled ones are disabled and recorded, so the
            // restore re-enables exactly those.
            UIButton[] buttons = Resources.FindObjectsOfTypeAll<UIButton>();
            foreach (UIButton btn in buttons) {
                if (btn.gameObject != goClick) {
                    if (btn.enabled) {
                        _lDisabledButtons.Add(btn);
                        btn.enabled = false;
                    }
                }
            }
            
            _tutorialUpgradesScroll.enabled = false;
            _tutorialInvestmentsScroll.enabled = false;

            //hide hand
            _sprHandPoint.transform.parent.gameObject.SetActive(false);

            //required delay necessary to fix a bug with UIScrollPanel having no items or something
            yield return new WaitForSeconds(0.5f);
            // The scroll views are enabled just long enough to reset to their start so the target
            // is in view, then locked again.
            _tutorialUpgradesScroll.enabled = true;
            _tutorialInvestmentsScroll.enabled = true;
            _tutorialUpgradesScroll.ResetPosition();
            _tutorialInvestmentsScroll.ResetPosition();
            _tutorialUpgradesScroll.enabled = false;
            _tutorialInvestmentsScroll.enabled = false;

            // Any open popup is closed so it doesn't cover the target.
            PopupWindow.Instance.CloseAll();

            btnClick.enabled = true;
        }


        _sprHandPoint.transform.parent.gameObject.SetActive(true);
        // The hand goes to the target's position and is then nudged beside it.
        _sprHandPoint.transform.position = goClick.transform.position;
        _sprHandPoint.flip = flip;

        //hand offset position
        if (goClick == _sprBG.gameObject) { //taskwindow
            _sprHandPoint.transform.Translate(0.4f, 0.03f, 0);
        }
        else { //buttons    
            // The nudge follows the hand's flip; other flips get no offset.
            switch(flip) {
                case UIBasicSprite.Flip.Horizontally:
                    _sprHandPoint.transform.Translate(-0.1f, 0.1f, 0);
                    break;
                case UIBasicSprite.Flip.Nothing:
                    _sprHandPoint.transform.Translate(0.1f, 0.1f, 0);
                    break;
                default:
                    break;
            }
            
        }


        // The DoneEvent restores the buttons before calling aDone, so a chained TutorialForceClick
        // records its own disabled set from a fully enabled state.
        _tutClick = goClick.AddComponent<TutorialClick>();
        _tutClick.DoneEvent = () => {
            TutorialResetButtons();
            aDone();
            Destroy(_tutClick);
            _tutClick = null;
        };
    }
    /// <summary>
    /// Undoes the lockdown: hides the hand, re-enables the recorded buttons and unlocks both scroll
    /// views.
    /// </summary>
    void TutorialResetButtons() {
        _sprHandPoint.transform.parent.gameObject.SetActive(false);
        //re-enable buttons
        foreach(UIButton btn in _lDisabledButtons) {
            btn.enabled = true;
        }
        _lDisabledButtons.Clear();
        _tutorialUpgradesScroll.enabled = true;
        _tutorialInvestmentsScroll.enabled = true;
    }

    /// <summary>
    /// Two completion styles: generated tasks wait for collection through the app, while tutorial
    /// tasks show a "COMPLETED" window that the player clicks through.
    /// </summary>
    void ShowComplete() { //visual part
        
        if (_highestTaskCompleted >= 4) { //new drop event style
            _windowState = TaskWindowState.complete;
            // Stage 3 is saved as 2; the dialog state isn't saved, so after a reload the goal is
            // detected again by CheckTaskComplete.
            _currentTaskStage = 3;
            MySettings.Save(SaveKeys.taskStageCompleted, _currentTaskStage - 1);

            // The achievement popup is shown only while the phone is open and no tap buff runs.
            if (PanelMain.Instance._currentTapBuff == BuffTapType.none) {
                if (SmartPhone.Instance.isPhoneOpen) {
                    AchievementSystem.Instance.ShowTask(_LabelTask.text.Replace("\n", " "));
                }
            }

            SoundManager.PlaySound(SoundName.fanfare1, 1, 1);
            SetMainTaskStatus();
        }
        else { //normal old way, now just for tut
            
            //this is used for tutorial only
            _goalType = TaskGoalType.none;

            ResetObjects();

            _LabelTaskTitle.text = "   COMPLETED!!";
            _sprCheck.gameObject.SetActive(true);

            if (_coinBlast > 0) {
                BigInteger biReward;
                // The preview is the passive base times the blast count; for example a base of 120
                // with a blast of 3 shows 360, and with a zero base only the count is shown.
                if(PanelMain.Instance._biPassiveBTCBase==0) {
                    biReward = _coinBlast; //safty net
                }
                else {
                    biReward = PanelMain.Instance._biPassiveBTCBase * _coinBlast;
                }

                _LabelReward.text = string.Format("Reward:    {0}", QuameFen.SizeSuffixBig(biReward));
            }

            _goTaskParent.SetActive(true);
            WindowOn(TaskWindowState.complete);
            SoundManager.PlaySound(SoundName.fanfare2_alt, 1, 1);
            SetMainTaskStatus();
        }
    }

    /// <summary>
    /// The window state set here makes the next click show reward text 2 or finish the task.
    /// </summary>
    void ShowRewardText(string text) {
        ResetObjects();
        _goTaskParent.SetActive(false);
        WindowOn(TaskWindowState.rewardtext);
        StartCoroutine(AnimateTextCR(text)); 
    }
    void ShowRewardText2(string text) {
        ResetObjects();
        _goTaskParent.SetActive(false);
        WindowOn(TaskWindowState.rewardtext2);
        StartCoroutine(AnimateTextCR(text));
    }

    /// <summary>
    /// Measures the wrapped text before typing it so the speech bubble has its final height from
    /// the start: 10 plus a quarter of the printed height, so 160 gives 50.
    /// </summary>
    IEnumerator AnimateTextCR(string text) {
        _LabelContents.text = text; //does word wrapping, set to be sure not empty for process
        string pText = _LabelContents.processedText;
        float bubbleHeight = 10.0f + (_LabelContents.printedSize.y / 4.0f);
        _LabelContents.text = string.Empty;
        _sprBG.SetDimensions(100, (int)bubbleHeight);

        yield return new WaitForSeconds(0.1f);

        // Set only after the short wait, so clicks during the wait aren't taken as a skip.
        _bAnimatingText = true;
        float timeSinceLastPlay = Time.time;
        SoundName snd = SoundName.talkingSounds_4;
        foreach (char letter in pText) {
            _LabelContents.text += letter;
            // About one letter per frame at 60 fps.
            yield return new WaitForSeconds(0.016666668f);
            // Talking sounds play at most every 0.12 s, however fast the letters appear.
            if (Time.time > timeSinceLastPlay) {
                timeSinceLastPlay += 0.12f;
                SoundManager.PlaySound(snd, 0.5f, 1);
            }
            // Click_Window clears the flag; the loop notices after its current wait.
            if (_bAnimatingText==false) {
                _LabelContents.text = pText; //show full text if interrupted
                break;
            }
        }
        // Cleared at the end so the next click after typing is handled as a normal dialog click.
        _bAnimatingText = false;
    }

    /// <summary>
    /// Puts the task window contents back to an empty state: no hand, no check mark, task panel off
    /// and an empty text label.
    /// </summary>
    void ResetObjects() {
        _goParent.transform.localPosition = new Vector3(0.0f, 200.0f, 0.0f); //hide from view
        _sprHandTap.gameObject.SetActive(false);
        _goTaskParent.SetActive(false);
        _LabelContents.gameObject.SetActive(true);
        _LabelContents.text = string.Empty;
        _sprCheck.gameObject.SetActive(false);
    }
    /// <summary>
    /// Unlike AnimateOff, the finished tween also sets the dialog state to none, which lets
    /// CheckTaskComplete run again.
    /// </summary>
    void WindowOff() { //kill animation on the FG and tween it off
        Holoville.HOTween.HOTween.Kill(WindowFG.transform);
        // Over 0.5 s the foreground moves 800 left and spins one turn (both relative) while
        // shrinking to zero scale.
        Holoville.HOTween.HOTween.To(WindowFG.transform, 0.5f,
            new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(-800.0f, 0, 0), true)
                .Prop("localScale", new Vector3(0, 0, 0), false)
                .Prop("localEulerAngles", new Vector3(0, 0, -360.0f), true)
                .Ease(Holoville.HOTween.EaseType.Linear)
                .OnComplete(  () => {
                    _goParent.SetActive(false);
                    _windowState = TaskWindowState.none;
                }  )
            );
    }
    /// <summary>
    /// Same tween as WindowOff, but the dialog state is left for CompleteTask and CheckNextTask to
    /// reset.
    /// </summary>
    void AnimateOff() { //kill animation on the FG and tween it off
        Holoville.HOTween.HOTween.Kill(WindowFG.transform);
        Holoville.HOTween.HOTween.To(WindowFG.transform, 0.5f,
            new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(-800.0f, 0, 0), true)
                .Prop("localScale", new Vector3(0, 0, 0), false)
                .Prop("localEulerAngles", new Vector3(0, 0, -360.0f), true)
                .Ease(Holoville.HOTween.EaseType.Linear)
                .OnComplete(() => {
                    _goParent.SetActive(false);
                }
                )
            );
    }
    /// <summary>
    /// Sets the dialog state first, then pops the window in from zero scale.
    /// </summary>
    void WindowOn( TaskWindowState state ) { //kill animation on the FG and tween it on
        _windowState = state;

        if (state == TaskWindowState.task) {
            SoundManager.PlaySound(SoundName.fanfare1, 1, 1);
        }

        WindowFG.transform.localScale = new Vector3(0, 0, 0);
        WindowFG.transform.localPosition = new Vector3(0, 0, 0);
        WindowFG.transform.localEulerAngles = new Vector3(0, 0, 0);

        _goParent.gameObject.SetActive(true);

        CoinSpawnCollider.StopAutoTap();

        // Killing the running tween stops a pending WindowOff or AnimateOff from hiding the window
        // or clearing the new state when it completes.
        Holoville.HOTween.HOTween.Kill(WindowFG.transform);
        Holoville.HOTween.HOTween.To(WindowFG.transform, 0.5f,
            new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f), false).Ease(Holoville.HOTween.EaseType.EaseOutQuint));

        _sprBG.ResizeCollider(); //狀態改變的時候，改BG size後，在這呼叫ResizeCollider()
    }

    /// <summary>
    /// Zeroes the payout fields, shows the placeholder text and pushes it to the app.
    /// </summary>
    void RewardInfoReset() {
        _hbReward = 0;
        _biReward = 0;
        _tapReward = 0;
        _coinBlast = 0;
        _sprCoin.gameObject.SetActive(false);
        _sprHyperbit.gameObject.SetActive(false);
        _LabelTask.text = "No tasks available\nat this time.";
        _LabelReward.text = string.Empty;

        RewardInfoSync();
    }
    /// <summary>
    /// Parses the row's reward columns into the payout fields and the reward label, in this order:
    /// hyperbits, tap buff, coin blast, fixed coin amount.
    /// </summary>
    void RewardInfoSet() {
        _LabelTaskTitle.text = "NEW TASK";
        _sprCheck.gameObject.SetActive(false);

        _sprBG.SetDimensions(105, 61); //temp size all tasks have
        

        _hbReward = 0;
        _biReward = 0;
        _tapReward = 0;
        _coinBlast = 0;
        // A missing or non-numeric value leaves _hbReward at 0.
        int.TryParse(_currentTaskRow._hb, out _hbReward);
        _LabelContents.text = string.Empty;

        _goTaskParent.SetActive(true);
        _LabelTask.text = _currentTaskRow._description;

        if (_hbReward > 0) { //special case
            _sprCoin.gameObject.SetActive(false);
            _sprHyperbit.gameObject.SetActive(true);
            _sprHyperbit.spriteName = "Hyperbit0000";
            _LabelReward.text = string.Format("Reward:    {0}", _hbReward);
        }
        else if(_currentTaskRow._coins.StartsWith("TapX")) {
            _sprCoin.gameObject.SetActive(false);
            _sprHyperbit.gameObject.SetActive(true);
            _sprHyperbit.spriteName = "IconEvent-TapSpeedUp";
            // Only the two TapX names give a multiplier; any other TapX code leaves 0.
            switch(_currentTaskRow._coins) {
                case "TapX1":
                    _tapReward = GameVars.TaskTapXLow;
                    break;
                case "TapX2":
                    _tapReward = GameVars.TaskTapXHigh;
                    break;
            }
            _LabelReward.text = string.Format("Reward:    {0}x Tap Speed", _tapReward, GameVars.TaskTapSeconds);
        }
        else {
            _biReward = 0;
            _sprCoin.gameObject.SetActive(true);
            _sprHyperbit.gameObject.SetActive(false);

            // Any other code starting with "Coin" leaves _coinBlast at 0 but still shows the
            // coin-blast label.
            if (_currentTaskRow._coins.StartsWith("Coin")) {
                if (_currentTaskRow._coins == "CoinBlast1") {
                    _coinBlast = GameVars.TaskCoinBlast1;
                }
                if (_currentTaskRow._coins == "CoinBlast2") {
                    _coinBlast = GameVars.TaskCoinBlast2;
                }
                _LabelReward.text = string.Format("Reward:    {0}x Coin Blast", _coinBlast);
            }
            else {
                // Codes that don't parse, such as the empty code of the six-investment task, give
                // a reward of 0.
                BigInteger.TryParse(_currentTaskRow._coins, out _biReward);
                _LabelReward.text = string.Format("Reward:    {0}", QuameFen.SizeSuffixBig(_biReward));
            }
        }

        



        RewardInfoSync();
    }
    /// <summary>
    /// Mirrors the task labels and icons into the app, then adds the amount left only when the task
    /// is partly done.
    /// </summary>
    public void RewardInfoSync() {
        AppTasks.Instance._LabelReward.text = _LabelReward.text;
        AppTasks.Instance._LabelTask.text = _LabelTask.text;
        AppTasks.Instance._sprCoin.gameObject.SetActive(_sprCoin.gameObject.activeSelf);
        AppTasks.Instance._sprHyperbit.gameObject.SetActive(_sprHyperbit.gameObject.activeSelf);
        AppTasks.Instance._sprHyperbit.spriteName = _sprHyperbit.spriteName;
        switch (_goalType) {
            case TaskGoalType.boxes:
                long lBoxLeft = _goalTotalBig - PanelMain.Instance._StatBoxesOpen;
                // Shown only when 0 < left < goal: with 25 boxes and 10 opened, "Left: 15" is
                // added; before any progress or once done, nothing is added.
                if(lBoxLeft >0 && lBoxLeft < _goalTotal) {
                    AppTasks.Instance._LabelTask.text += string.Format("\n\nLeft: {0}", lBoxLeft);
                }
                break;
            case TaskGoalType.taps:
                long lTapLeft = _goalTotalBig - PanelMain.Instance._StatMiningTapsAllTime;
                if (lTapLeft > 0 && lTapLeft < _goalTotal) {
                    AppTasks.Instance._LabelTask.text += string.Format("\n\nLeft: {0:N0}", lTapLeft);
                }
                break;
            case TaskGoalType.mineCoins:
                BigInteger lCoinLeft = _goalCoinAmt - PanelMain.Instance._biTapTaskValue;
                if (lCoinLeft > 0 && lCoinLeft < _goalCoinAmt) {
                    AppTasks.Instance._LabelTask.text += string.Format("\n\nLeft: {0}", QuameFen.SizeSuffixBig(lCoinLeft));
                }
                break;
            case TaskGoalType.hyperbits:
                long lHBLeft = _goalTotalBig - PanelMain.Instance._StatUnboxedHbAllTime;
                if (lHBLeft > 0 && lHBLeft < _goalTotal) {
                    AppTasks.Instance._LabelTask.text += string.Format("\n\nLeft: {0}", lHBLeft);
                }
                break;
            case TaskGoalType.investment:
                if (_ieGoal != null) {
                    int iLeft = _goalTotal - _ieGoal.qty;
                    if (iLeft > 0 && iLeft < _goalTotal) {
                        AppTasks.Instance._LabelTask.text += string.Format("\n\nLeft: {0}", iLeft);
                    }
                }
                break;
        }
        
    }


    /// <summary>
    /// Generated tasks don't open the pop-up window; stage 0 only refreshes the reward, and later
    /// stages just reset the objects.
    /// </summary>
    void StartGeneratedTask() {
        ResetObjects();
        switch(_currentTaskStage) {
            case 0:
                RewardInfoSet();
                break;
            case 1:
                break;
        }
    }

    /// <summary>
    /// First tutorial task: hold 50 coins. Clicks on the window walk it from the instructions with
    /// a tap hand (0) to the task card (1) to closing (2).
    /// </summary>
    void StartTask_0() {
        _goalType = TaskGoalType.coins;
        _goalCoinAmt = 50;
        ResetObjects();
        switch (_currentTaskStage) {
            case 0:
                _sprHandTap.gameObject.SetActive(true);
                StartCoroutine(AnimateTextCR(_currentTaskRow._instructions));
                WindowOn(TaskWindowState.tutorial);
                break;
            case 1:
                RewardInfoSet();
                WindowOn(TaskWindowState.task);
                break;
            case 2:
                // The closing tween sets the state to none, after which CheckTaskComplete can
                // report the goal.
                WindowOff();
                break;
        }
    }
    /// <summary>
    /// Tutorial task: own one of the first investment. Stage 0 shows the card; stage 1 closes it
    /// and walks the player through phone, investments app, lottery tickets and buy.
    /// </summary>
    void StartTask_5() {
        _goalType = TaskGoalType.investment;
        _goalTotal = 1;
        _ieGoal = GameDB.Instance._dbInvestments[0];
        switch (_currentTaskStage) {
            case 0: //show task
                RewardInfoSet();
                WindowOn(TaskWindowState.task);
                break;
            case 1: //close task, open phone, and tap on lottery tickets
                WindowOff();
                // Completion is checked first so a player who already has the goal skips the
                // guided clicks; the closing window no longer holds the check back.
                _windowState = TaskWindowState.none;
                if (CheckTaskComplete()) {
                    return;
                }
                TutorialForceClick(TutorialClickButton.SmartPhone, UIBasicSprite.Flip.Horizontally,
                    () => {
                        TutorialForceClick(TutorialClickButton.AppInvestments, UIBasicSprite.Flip.Nothing,
                        () => {
                            TutorialForceClick(TutorialClickButton.LotteryTickets, UIBasicSprite.Flip.Nothing,
                            () => {
                                TutorialForceClick(TutorialClickButton.InvBuy, UIBasicSprite.Flip.Nothing,
                                ()=> {
                                });
                            });
                        });
                    }
                );
                break;
        }
    }

    /// <summary>
    /// Tutorial task: raise the first investment's offline level to 1, with the same walkthrough
    /// ending on its upgrade button.
    /// </summary>
    void StartTask_10() {
        _goalType = TaskGoalType.upgrade;
        _goalTotal = 1;
        _ieGoal = GameDB.Instance._dbInvestments[0];
        switch (_currentTaskStage) {
            case 0: //show task
                RewardInfoSet();
                WindowOn(TaskWindowState.task);
                break;
            case 1: //close task, open phone, and tap on lottery upgrade
                WindowOff();
                _windowState = TaskWindowState.none;
                if (CheckTaskComplete()) {
                    return;
                }
                // If the upgrade button is already on screen the hand goes straight to it.
                if (_tutorialInvestmentsUpgrade.activeInHierarchy) {
                    TutorialForceClick(TutorialClickButton.InvUpgrade, UIBasicSprite.Flip.Nothing,
                            () => {});
                }
                else {
                    TutorialForceClick(TutorialClickButton.SmartPhone, UIBasicSprite.Flip.Horizontally,
                    () => {
                        TutorialForceClick(TutorialClickButton.AppInvestments, UIBasicSprite.Flip.Nothing,
                        () => {
                            TutorialForceClick(TutorialClickButton.LotteryTickets, UIBasicSprite.Flip.Nothing,
                            () => {
                                TutorialForceClick(TutorialClickButton.InvUpgrade, UIBasicSprite.Flip.Nothing,
                                () => {
                                });
                            });
                        });
                    }
                );
                }
                
                break;
        }
    }

    /// <summary>
    /// Tutorial task: hold 200 coins; no guided clicks, the card just closes on the second click.
    /// </summary>
    void StartTask_15() {
        _goalType = TaskGoalType.coins;
        _goalCoinAmt = 200;
        ResetObjects();
        switch (_currentTaskStage) {
            case 0:
                RewardInfoSet();
                WindowOn(TaskWindowState.task);
                break;
            case 1:
                WindowOff();
                break;
        }
    }

    /// <summary>
    /// Tutorial task: upgrade the BitMiner to version 1.3, guided through phone, upgrades app and
    /// the BitMiner upgrade button.
    /// </summary>
    void StartTask_20() {
        _goalType = TaskGoalType.bitminer;
        _goalVersion = 1.3f;
        switch (_currentTaskStage) {
            case 0: //show task
                RewardInfoSet();
                WindowOn(TaskWindowState.task);
                break;
            case 1: //close task, open phone, and tap on bitminer upgrade
                WindowOff();
                _windowState = TaskWindowState.none;
                if (CheckTaskComplete()) {
                    return;
                }
                TutorialForceClick(TutorialClickButton.SmartPhone, UIBasicSprite.Flip.Horizontally,
                    ()=> {
                        TutorialForceClick(TutorialClickButton.AppUpgrades, UIBasicSprite.Flip.Nothing,
                        () => {
                            TutorialForceClick(TutorialClickButton.BitMinerUpgrade, UIBasicSprite.Flip.Nothing,
                            () => {
                            });
                        });
                    }
                );
                break;
        }
    }
}

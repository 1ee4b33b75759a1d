/*
 * Runs one race of the current level. Start builds the map, then the player's bike with the
 * selected motorcycle and weapon, then one AI per entry in the level's AI list. Update ranks the
 * living bikes by how far along z they are. When the host reaches the map length, Update calls
 * Finish, which records task progress. If a rocket was picked up, Finish then sets up a treasure
 * to shoot with a tap; otherwise it offers a trial item after 2 seconds. Host death and every
 * end-of-race path finish in Next, which reloads this scene. mOver stops Update once the race has
 * ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameScene : SceneBase
{
    private GameWorldMap mMap;
    private MotorcycleHost mHost;
    private List<MotorcycleAI> mAIs = new List<MotorcycleAI>();
    private List<Motorcycle> mBikes = new List<Motorcycle>();
    private Transform mCanvas;
    private Rocket mRocket;
    private Treasure mTreasure;
    private bool mTreasureReady;
    private bool mOver;

    protected override Page page { get { return Page.GameScene; } }

    #region UNITY_DELEGATE

    protected override void Start()
    {
        ThemeManager.Instance.currentTheme.SetupGlobalEnvironment();
        LevelTemplate level = ThemeManager.Instance.currentLevel;
        mMap = GameWorldMap.Create(level);

        ShopDataMotorcycle motor = ShopManager.Instance.selectedMotorcycle;
        mHost = MotorcycleHost.Create(motor.template, motor.level, mMap);
        mHost.transform.position = Vector3.zero;
        mHost.player.SetWeapon(ShopManager.Instance.selectedWeapon);
        CurvedMapController.Append(mHost.gameObject, level.curvedMap, mMap.length);
        Camera.main.GetComponent<FollowCamera>().Target = mHost.transform;
        mBikes.Add(mHost);

        for (int i = 0; i < level.aiList.Count; i++)
        {
            MotorcycleAI ai = MotorcycleAI.Create(mMap, level.aiList[i]);
            ai.host = mHost;
            // AIs alternate lanes and are spaced 6 apart in z. AI 0 starts at (-2.5, 0, 6), AI 1
            // at (2.5, 0, 12) and AI 2 at (-2.5, 0, 18), all ahead of the host at the origin.
            // targetX starts at the bike's own lane.
            ai.transform.position = new Vector3(i % 2 == 0 ? -2.5f : 2.5f, 0f, 6f + 6f * i);
            ai.targetX = ai.transform.position.x;
            mAIs.Add(ai);
            mBikes.Add(ai);
        }

        mCanvas = GameObject.Find("Canvas").transform;
        UGUIEvent touch = YHUtils.FindComponent<UGUIEvent>(mCanvas.gameObject, "touch");
        // Each pixel of horizontal drag moves the host's target by 0.05, clamped to the range -5
        // to 5. A drag of 40 pixels moves it by 2.
        touch.onDrag += (eventData) => { mHost.targetX = Mathf.Clamp(mHost.targetX + eventData.delta.x * 0.05f, -5f, 5f); };
        // A tap does nothing until the treasure has finished entering.
        touch.onClick += (eventData) => FireTreasure();

        mHost.onGetRocket += (collider) =>
        {
            // Whether a rocket is held at Finish decides between the treasure shot and the trial
            // offer.
            mRocket = collider.GetComponent<Rocket>().AppendToPlayer(mHost.player);
            Debug.Log("GameScene: rocket picked up");
        };
        mHost.onDead += (bike) =>
        {
            mOver = true;
            // The failure count goes up before the 2-second delay, and then the same scene is
            // reloaded.
            ThemeManager.Instance.currentLevelFailedTimes += 1;
            Debug.Log("GameScene: host dead, failed times " + ThemeManager.Instance.currentLevelFailedTimes + ", restart");
            StartCoroutine(Delay(2f, Next));
        };

        mMap.Play();
        mHost.Play();
        foreach (MotorcycleAI ai in mAIs)
        {
            ai.Play();
        }
        Debug.Log(string.Format("GameScene: level {0} of theme {1}, length {2}, {3} AIs", level.key, ThemeManager.Instance.currentTheme.template.key, mMap.length, mAIs.Count));
    }

    protected override void Update()
    {
        if (mOver)
        {
            return;
        }
        // Unity's bool conversion drops bikes that have been destroyed.
        mBikes.RemoveAll((bike) => !bike);
        // Sorting by z in descending order puts the bike furthest along first.
        mBikes.Sort((a, b) => b.transform.position.z.CompareTo(a.transform.position.z));
        int rank = 0;
        foreach (Motorcycle bike in mBikes)
        {
            // Only living bikes get new ranks, so dead bikes keep their last rank. For z values of
            // A 50 (alive), B 40 (dead) and C 30 (alive), A gets 0 and C gets 1. The crown needs a
            // bike that is both alive and ranked 0.
            bool alive = bike.HP > 0;
            if (alive)
            {
                bike.rank = rank++;
            }
            bike.player.crown.enabled = alive && bike.rank == 0;
        }

        // Setting mOver in Finish stops Update, so Finish runs only once.
        if (mHost.transform.position.z >= mMap.length)
        {
            Finish();
        }
    }
    #endregion

    private void Finish()
    {
        mOver = true;
        mHost.Stop();
        foreach (MotorcycleAI ai in mAIs)
        {
            // Only AIs that still exist and are alive get Stop.
            if (ai && ai.HP > 0)
            {
                ai.Stop();
            }
        }

        TaskManager tasks = TaskManager.Instance;
        tasks.Pass();
        if (mHost.rank == 0)
        {
            tasks.Win();
        }
        // This counts as full blood only when current HP is at least the maximum in the
        // motorcycle's attributes.
        if (mHost.HP >= mHost.attribute.hp)
        {
            tasks.PassWithFullBlood();
        }
        tasks.DriveMeters((int)mMap.length);
        foreach (MotorcycleAI ai in mAIs)
        {
            // Each AI at 0 HP or below counts as one beaten player.
            if (ai.HP <= 0)
            {
                tasks.BeatPlayer();
            }
        }
        // Progress is saved after all the counters, and before CompleteGame. The log below then
        // reads currentLevel as CompleteGame left it.
        tasks.Save();
        ThemeManager.Instance.CompleteGame();

        List<string> progress = tasks.taskNodes.ConvertAll((node) => node.template.key + ":" + node.instanceValue + "/" + node.template.value);
        Debug.Log(string.Format("GameScene: finish, rank {0}, HP {1}, tasks [{2}], next level {3}", mHost.rank, mHost.HP, string.Join(" ", progress), ThemeManager.Instance.currentLevel.key));

        if (mRocket)
        {
            mTreasure = Treasure.Create(mHost.player);
            mTreasure.onEnterCompleted = () =>
            {
                mTreasureReady = true;
                Debug.Log("GameScene: treasure ready, tap to fire");
            };
        }
        else
        {
            StartCoroutine(Delay(2f, Offer));
        }
    }

    private void FireTreasure()
    {
        // The flag is cleared before shooting, so only one tap fires at the treasure.
        if (!mTreasureReady)
        {
            return;
        }
        mTreasureReady = false;
        mTreasure.BeAttacked(mRocket.warHead, (hit) =>
        {
            if (hit)
            {
                // The reward is Treasure_Gem from config row "1". It is added to the saved gem
                // total and the progress is saved.
                GameManager.gem += GameManager.config.Treasure_Gem;
                TaskManager.Instance.HitTreasure();
                TaskManager.Instance.Save();
            }
            Debug.Log("GameScene: treasure " + (hit ? "hit" : "missed") + ", gem " + GameManager.gem);
            StartCoroutine(Delay(2f, Offer));
        });
    }

    private void Offer()
    {
        ShopDataMotorcycle motor = ShopManager.Instance.trialMotor;
        // A trial motor takes priority. The trial weapon is checked only when there is no trial
        // motor, and only the weapon path moves trialWeaponIndex forward.
        ShopDataWeapon weapon = motor == null ? ShopManager.Instance.trialWeapon : null;
        if (motor != null)
        {
            Debug.Log("GameScene: offer trial motor " + motor.key);
            MotorChangePanel.Create(motor, mCanvas, Next);
        }
        else if (weapon != null)
        {
            Debug.Log("GameScene: offer trial weapon " + weapon.key);
            ShopManager.Instance.trialWeaponIndex += 1;
            WeaponChangePanel.Create(weapon, mCanvas, Next);
        }
        else
        {
            Next();
        }
    }

    private void Next()
    {
        LoadingScene.GotoScene("GameScene", "LoadingScene");
    }

    /// <summary>
    /// This coroutine runs on this component, so Unity stops it if the component is destroyed
    /// before the delay ends.
    /// </summary>
    private IEnumerator Delay(float seconds, System.Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}

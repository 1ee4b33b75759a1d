/*
 * Keeps three active tasks, stores them as a JSON array in PlayerPrefs and loads them in Awake.
 * ResetTask fills the list from the next templates, using a cursor that is also persisted.
 * Game-event methods forward progress to every node through Complete. A refresh is allowed only
 * after the stored time has passed and every task has been collected.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class TaskManager : MonoBehaviour
{
    private static TaskManager _instance;

    public static TaskManager Instance
    {
        // AddComponent runs Awake, which assigns _instance, so later calls reuse that component.
        get { return _instance ?? GameApplication.Instance.gameObject.AddComponent<TaskManager>(); }
    }

    private static readonly string task_archives_key = "task_archives";

    private static readonly string task_refresh_time_key = "task_refresh_time";

    private static readonly string task_seekindex_key = "task_seekindex";

    /// <summary>
    /// The setter does not flush; Save in ResetTask writes it.
    /// </summary>
    private static int taskSeekIndex { get { return PlayerPrefs.GetInt(task_seekindex_key, 0); } set { PlayerPrefs.SetInt(task_seekindex_key, value); } }

    public List<TaskNode> taskNodes = new List<TaskNode>();

    public bool hasCompletedTask
    {
        get
        {
            foreach (var item in taskNodes)
            {
                if (item.state == TaskNode.State.completed) { return true; }
            }
            return false;
        }
    }

    public bool allTaskGetted
    {
        get
        {
            foreach (var item in taskNodes)
            {
                if (item.state != TaskNode.State.getted) { return false; }
            }
            return true;
        }
    }

    private void Awake()
    {
        _instance = this;
        // A missing time is read as 0, so the timer counts as already expired.
        mNextRefreshTime = long.Parse(PlayerPrefs.GetString(task_refresh_time_key, "0"));
        var taskJsonList = PlayerPrefs.GetString(task_archives_key, string.Empty);
        // An empty saved list draws a fresh set of tasks.
        if (taskJsonList == string.Empty || taskJsonList == "[]")
        {
            ResetTask();
        }
        else
        {
            taskNodes.Clear();
            JsonData jsonNodes = JsonMapper.ToObject(taskJsonList);
            foreach (JsonData jsonNode in jsonNodes)
            {
                taskNodes.Add(TaskNode.Serialize(jsonNode));
            }
        }
    }

    public void Save()
    {
        var json = new JsonData();
        json.SetJsonType(JsonType.Array);
        foreach (var item in taskNodes)
        {
            json.Add(item.ToJson());
        }
        PlayerPrefs.SetString(task_archives_key, json.ToJson());
        PlayerPrefs.Save();
    }

    public void ResetTask()
    {
        var templates = TaskTemplate.Lis();
        var seekIndex = taskSeekIndex;
        taskNodes.Clear();
        // The cursor is clamped so three templates fit. With 10 templates and a cursor of 9, it
        // uses 7, 8 and 9 and stores 10, so later resets repeat the last three.
        if (seekIndex > templates.Count - 3) { seekIndex = templates.Count - 3; }
        taskNodes.Add(new TaskNode(templates[seekIndex++]));
        taskNodes.Add(new TaskNode(templates[seekIndex++]));
        taskNodes.Add(new TaskNode(templates[seekIndex++]));
        taskSeekIndex = seekIndex;
        Save();
    }

    public void ResetRefreshTime()
    {
        mNextRefreshTime = GameManager.nextDay00Time;
        PlayerPrefs.SetString(task_refresh_time_key, mNextRefreshTime.ToString());
        PlayerPrefs.Save();
    }

    private void Complete(TaskType type, int value = 1)
    {
        // A zero count, such as no coins collected, makes no progress.
        if (value > 0)
        {
            foreach (var taskNode in taskNodes)
            {
                taskNode.Complete(type, value);
            }
        }
    }

    public int refreshRemainingTimes
    {
        // Remaining time until the next refresh, floored at 0.
        get { return (int)System.Math.Max(0, mNextRefreshTime - GameManager.nowTime); }
    }

    public bool canRefresh { get { return refreshRemainingTimes == 0 && allTaskGetted; } }

    public void BeatPlayer() { Complete(TaskType.beat); }

    public void Win() { Complete(TaskType.win); }

    public void Pass() { Complete(TaskType.pass); }

    public void PassWithFullBlood() { Complete(TaskType.fullBloodPass); }

    public void Accelerate() { Complete(TaskType.accelerate); }

    public void GetCoin(int count) { Complete(TaskType.coin, count); }

    public void DriveMeters(int count) { Complete(TaskType.meters, count); }

    public void HitTreasure() { Complete(TaskType.treasure); }

    private long mNextRefreshTime;
}

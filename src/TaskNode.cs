/*
 * Tracks one task's progress toward its template's target value through the states processing,
 * completed and getted, and converts it to and from LitJson data. Progress moves only while
 * processing: Complete accumulates amounts of the matching type, CompleteImmediate jumps straight
 * to the target, and Get claims a completed task.
 */
using LitJson;
using UnityEngine;

public class TaskNode {
    public TaskNode(TaskTemplate t) {
        template = t;
        state = State.processing;
    }

    public enum State {
        processing,
        completed,
        getted,
    }

    public State state { get; private set; }
    public TaskTemplate template { get; private set; }
    public int instanceValue { get; private set; }
    public int initialValue { get; private set; }
    public float progress { get; private set; }

    public string description {
        get { return string.Format(template.description.text, template.value); }
    }

    public void Complete(TaskType type, int value) {
        if (type == template.type && state == State.processing) {
            // Amounts add to the running total, which is clamped to 0..target. For example, target
            // 10 with a total of 8 plus 5 gives 10 and progress 1, which completes the task.
            instanceValue = Mathf.Clamp(value + instanceValue, 0, template.value);
            progress = (float)instanceValue / template.value;
            if (progress == 1) {
                state = State.completed;
            }
        }
    }

    public void CompleteImmediate() {
        if (state == State.processing) {
            progress = 1f;
            instanceValue = template.value;
            state = State.completed;
        }
    }

    public void Get() {
        if (state == State.completed) {
            state = State.getted;
        }
    }

    public JsonData ToJson() {
        JsonData jd = new JsonData();
        jd["key"] = template.key;
        jd["state"] = (int)state;
        jd["instanceValue"] = instanceValue;
        // Saving also records the saved total as initialValue, so initialValue always holds the
        // total from the last save or load.
        initialValue = instanceValue;
        return jd;
    }

    /// <summary>
    /// Rebuilds a node from data written by ToJson. Completed or claimed tasks get progress 1
    /// whatever total was stored.
    /// </summary>
    public static TaskNode Serialize(JsonData jd) {
        TaskNode taskInstance = new TaskNode(TaskTemplate.Tem((string)jd["key"]));
        taskInstance.instanceValue = (int)jd["instanceValue"];
        taskInstance.initialValue = taskInstance.instanceValue;
        taskInstance.state = (State)(int)jd["state"];
        if (taskInstance.state == State.processing) {
            taskInstance.progress = (float)taskInstance.instanceValue / taskInstance.template.value;
        }
        else {
            taskInstance.progress = 1f;
        }
        return taskInstance;
    }
}

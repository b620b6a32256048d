/*
 * Holds time-based tasks by Guid and takes part in saving. OnSave turns each task into save data
 * with its concrete type and its own payload, and OnLoad rebuilds tasks from that data by type
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.SaveSystem;
using Tasks;

public class TimeBasedTaskManager : MonoSingleton<TimeBasedTaskManager>, ISaveSystemEntity
{
    private Dictionary<Guid, TimeBasedTask> _tasks;

    private void Start()
    {
        _tasks = new Dictionary<Guid, TimeBasedTask>();
    }

    public void AddTask(TimeBasedTask task)
    {
        // A task whose Id is already present is ignored, so the first one stays.
        if (!_tasks.ContainsKey(task.Id))
        {
            _tasks.Add(task.Id, task);
        }
    }

    public TimeBasedTask GetTask(Guid id)
    {
        // Guid.Empty or an unknown id gives null.
        return id != Guid.Empty && _tasks.ContainsKey(id) ? _tasks[id] : null;
    }

    public void RemoveTask(Guid id)
    {
        _tasks.Remove(id);
    }

    public object OnSave()
    {
        return _tasks.Values.Select(task => new TimeBasedTaskSaveData(task.GetType(), task.Id, task.TimeUnit,
            task.DurationLeft, task.Unassigned, task.OnSave())).ToList();
    }

    public void OnLoad(SaveData saveData)
    {
        if (saveData.timeBasedTasks == null) return;

        foreach (var taskData in saveData.timeBasedTasks)
        {
            // Entries whose type name does not resolve are skipped; the type needs a parameterless
            // constructor for Activator.CreateInstance.
            var type = Type.GetType(taskData.type);
            if (type != null)
            {
                var task = (TimeBasedTask)Activator.CreateInstance(type);
                task.Initialize(taskData.id, taskData.timeUnit, taskData.durationLeft,
                    taskData.unassigned);

                if (taskData.parameters != null)
                {
                    task.OnLoad(taskData.parameters);
                }
            }
        }
    }
}

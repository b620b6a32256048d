/*
 * Base for countdown tasks driven by game time, together with the serializable record used to save
 * them. A task subscribes its OnUpdate to the tick, day or year event matching its TimeUnit and
 * decrements DurationLeft on each event. When the count reaches zero it calls the subclass's
 * Execute, then removes itself from TimeBasedTaskManager and unsubscribes unless Execute already
 * unsubscribed. Initialize both optionally subscribes and registers the task with the manager, so
 * it must run once per task. Subclasses provide Execute and an OnSave and OnLoad pair whose arrays
 * travel in the save record.
 */
using System;
using RensaTro;

namespace Tasks
{
    [Serializable]
    public class TimeBasedTaskSaveData
    {
        public Guid id;
        public TaskTimeUnit timeUnit;
        public int durationLeft;
        
        /// <summary>
        /// When the player is not fully in the game (Not in DayPhase) our task is not attached to any event so all the tasks assigned to events need to get unassigned if player Quits, and assigned when he loads into DayPhase, also need it so data doesn't get lost
        /// </summary>
        public bool unassigned;
        
        /// <summary>
        /// Full type name of the concrete task, so loading can pick the subclass to construct.
        /// </summary>
        public string type;
        /// <summary>
        /// Array from the subclass's OnSave, later handed back to its OnLoad.
        /// </summary>
        public object[] parameters;

        public TimeBasedTaskSaveData()
        {
            
        }
        
        public TimeBasedTaskSaveData(Type type, Guid id, TaskTimeUnit timeUnit, int durationLeft, bool unassigned, object[] optionalParameters)
        {
            this.type = type.FullName;
            this.id = id;
            this.timeUnit = timeUnit;
            this.durationLeft = durationLeft;
            this.unassigned = unassigned;
            this.parameters = optionalParameters;
        }
    }
    
    public abstract class TimeBasedTask
    {
        public Guid Id { get; private set; }
        
        public TaskTimeUnit TimeUnit { get; private set; }
        
        public int DurationLeft { get; private set; }
        
        public bool Unassigned { get; set; }

        /// <summary>
        /// Used for loading; nothing is subscribed or registered until Initialize is called.
        /// </summary>
        protected TimeBasedTask()
        {
        }

        protected TimeBasedTask(Guid id, TaskTimeUnit timeUnit, int duration)
        {
            Initialize(id, timeUnit, duration);
        }

        /// <summary>
        /// With unassigned true the task is registered but receives no time events until
        /// AssignToEvents is called.
        /// </summary>
        public void Initialize(Guid id, TaskTimeUnit timeUnit, int duration, bool unassigned = false)
        {
            Id = id;
            TimeUnit = timeUnit;
            DurationLeft = duration;
            Unassigned = unassigned;

            if (!Unassigned)
            {
                AssignToEvents();
            }
            
            TimeBasedTaskManager.Instance.AddTask(this);
        }

        protected void AssignToEvents()
        {
            switch (TimeUnit)
            {
                case TaskTimeUnit.Tick:
                    EventManager.Instance.Tick += OnUpdate;
                    break;
                case TaskTimeUnit.Day:
                    DayNightManager.Instance.DayChanged += OnUpdate;
                    break;
                case TaskTimeUnit.Year:
                    DayNightManager.Instance.YearChanged += OnUpdate;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(TimeUnit), TimeUnit, null);
            }
            
            // Subscribing and this flag stay paired, so Unassigned reflects whether OnUpdate is
            // attached.
            Unassigned = false;
        }

        protected virtual void OnUpdate(object sender, EventArgs eventArgs)
        {
            // Example: duration 3 with Day executes on the third DayChanged. A duration of 0 or
            // less executes on the first event, since the check is for greater than 0.
            DurationLeft--;
            
            if (DurationLeft > 0)
            {
                return;
            }
            
            Execute();
            
            if (Unassigned) return; // Needed so normal 'Unassigned' tasks that aren't being removed on execute, dont unassign from events
            TimeBasedTaskManager.Instance.RemoveTask(Id);
            UnassignFromEvents();
        }

        protected void UnassignFromEvents()
        {
            switch (TimeUnit)
            {
                case TaskTimeUnit.Tick:
                    EventManager.Instance.Tick -= OnUpdate;
                    break;
                case TaskTimeUnit.Day:
                    DayNightManager.Instance.DayChanged -= OnUpdate;
                    break;
                case TaskTimeUnit.Year:
                    DayNightManager.Instance.YearChanged -= OnUpdate;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(TimeUnit), TimeUnit, null);
            }
            
            // Subclasses that call this inside Execute leave the flag true, so OnUpdate skips
            // removal and the task stays in the manager.
            Unassigned = true;
        }
        
        protected abstract void Execute();

        public abstract object[] OnSave();

        public abstract void OnLoad(object[] parameters);
    }
}

/*
 * Runs timed world events that change resource prices. Start waits until the sound clip and every
 * definition with the worldevents label are loaded, and places a clone of each definition in one
 * of four rarity lists. Each CallTickEvent either counts down the active event and clears it when
 * it runs out, or counts down a cooldown and rolls a new event when the cooldown reaches zero.
 * WorldEventChanged fires when an event starts or ends, not at each step of the countdown. Pricing
 * reads the shared active-event tuple through GetPriceModifierFromEvent, and the save system
 * stores and restores that same tuple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Audio;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.SaveSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Random = UnityEngine.Random;
using ResourceDefinition = RensaTro.Items.ResourceDefinition;

namespace WorldEvent
{
    public class WorldEventManager : MonoSingleton<WorldEventManager>, ISaveSystemEntity
    {
        public event EventHandler<(List<ResourceBase> resources, float newPrice, int ticksLeft, BuyHistoryType type,
            string endTranslationKey, string startTranslationKey)> WorldEventChanged;

        /// <summary>
        /// Both bounds stay at 9999 until SetCooldownBetweenWorldEvents replaces them, and they
        /// apply only after the first roll.
        /// </summary>
        private int _minTicksCooldown = 9999;
        private int _maxTicksCooldown = 9999;
        /// <summary>
        /// Starts at 5, so the first roll happens on the sixth tick that runs with events enabled.
        /// </summary>
        private int _ticksCooldown = 5;
        private AudioClip _worldEventAudioClip;

        private readonly List<WorldEventDefinition> _commonEvents = new();
        private readonly List<WorldEventDefinition> _uncommonEvents = new();
        private readonly List<WorldEventDefinition> _rareEvents = new();
        private readonly List<WorldEventDefinition> _veryRareEvents = new();

        /// <summary>
        /// Null resources means that no event is active, and both tick and price checks test that
        /// field.
        /// </summary>
        private (List<ResourceBase> resources, float newPrice, int ticksLeft, BuyHistoryType type, string endTranslationKey, string startTranslationKey) activeEvent =
            (null, 0f, 0, BuyHistoryType.Buy, "", "");

        private void Start()
        {
            _worldEventAudioClip = Addressables.LoadAssetAsync<AudioClip>("Audio/SFX/UI/world_event_start")
                .WaitForCompletion();
            
            Addressables.LoadAssetsAsync<WorldEventDefinition>(new List<string>() { "worldevents" }, (a) => { },
                Addressables.MergeMode.Intersection)
                .WaitForCompletion().ToList()
                .ForEach(x =>
                {
                    var eventDef = (WorldEventDefinition)x.Clone();
                    switch (eventDef.Rarity)
                    {
                        case EventRarity.Common:
                            _commonEvents.Add(eventDef);
                            break;
                        case EventRarity.Uncommon:
                            _uncommonEvents.Add(eventDef);
                            break;
                        case EventRarity.Rare:
                            _rareEvents.Add(eventDef);
                            break;
                        case EventRarity.VeryRare:
                            _veryRareEvents.Add(eventDef);
                            break;
                    }
                });
        }

        public void SetCooldownBetweenWorldEvents(int min, int max)
        {
            _minTicksCooldown = min;
            _maxTicksCooldown = max;
        }

        public void CallTickEvent()
        {
            // While events are disabled, neither the active event nor the cooldown advances.
            if (GameOptionsManager.Instance.Options == null || !GameOptionsManager.Instance.Options.EnableEvents)
                return;
            if (activeEvent.resources != null)
            {
                // An event with duration D counts down on the D ticks after its roll tick and is
                // cleared on the next tick.
                if (activeEvent.ticksLeft <= 0)
                {
                    if (!string.IsNullOrEmpty(activeEvent.endTranslationKey))
                        ToastManager.Instance.ShowToast(ToastType.INFO,
                            LocalisationSystem.GetLocalisedValue(activeEvent.endTranslationKey), 10f);

                    activeEvent = (null, 0f, 0, BuyHistoryType.Buy, "", "");
                    CallWorldEventChanged(activeEvent);
                    return;
                }

                activeEvent.ticksLeft--;
            }
            else if (_ticksCooldown == 0)
            {
                RollWorldEvent();
            }
            else
            {
                // The cooldown runs only while no event is active, so it counts from the end of
                // the previous event.
                _ticksCooldown--;
            }
        }

        /// <summary>
        /// Returns the event's newPrice when the resource is affected and the trade direction
        /// matches, and returns 1 in every other case.
        /// </summary>
        public float GetPriceModifierFromEvent(ResourceBase resource, BuyHistoryType buyType)
        {
            if (activeEvent.resources != null && activeEvent.resources.Contains(resource))
            {
                // BuySell on either side matches any type, so both directions receive the modifier.
                if (buyType == activeEvent.type || buyType == BuyHistoryType.BuySell ||
                    activeEvent.type == BuyHistoryType.BuySell)
                {
                    return activeEvent.newPrice;
                }
            }

            return 1f;
        }

        private void RollWorldEvent()
        {
            // Integer Range excludes its maximum, so weight runs from 0 to 99. Values 0 to 1 pick
            // very rare (2%), 2 to 5 rare (4%), 6 to 30 uncommon (25%) and 31 to 99 common (69%).
            int weight = UnityEngine.Random.Range(0, 100);

            WorldEventDefinition eventType;

            if (weight <= 1)
            {
                // An empty tier returns without resetting the cooldown, which stays at zero, so
                // the roll repeats on the next tick.
                if (!_veryRareEvents.Any())
                    return;
                eventType = _veryRareEvents[UnityEngine.Random.Range(0, _veryRareEvents.Count)];
            }
            else if (weight <= 5)
            {
                if (!_rareEvents.Any())
                    return;
                eventType = _rareEvents[UnityEngine.Random.Range(0, _rareEvents.Count)];
            }
            else if (weight <= 30)
            {
                if (!_uncommonEvents.Any())
                    return;
                eventType = _uncommonEvents[UnityEngine.Random.Range(0, _uncommonEvents.Count)];
            }
            else
            {
                if (!_commonEvents.Any())
                    return;
                eventType = _commonEvents[UnityEngine.Random.Range(0, _commonEvents.Count)];
            }

            // Flavour events still list resources and show their toasts, but their modifier is 1,
            // so prices stay the same.
            if (eventType.FlavourEvent)
            {
                activeEvent = (
                    eventType.resources.Select(x => x.InternalResource).ToList(),
                    1f,
                    eventType.DurationInTicks,
                    eventType.Type,
                    eventType.EndTranslationKey,
                    eventType.StartTranslationKey);
            }
            else
            {
                activeEvent = (
                    eventType.resources.Select(x => x.InternalResource).ToList(),
                    eventType.priceModifier,
                    eventType.DurationInTicks,
                    eventType.Type,
                    eventType.EndTranslationKey,
                    eventType.StartTranslationKey);
            }

            CallWorldEventChanged(activeEvent);
            ToastManager.Instance.ShowToast(ToastType.INFO, LocalisationSystem.GetLocalisedValue(eventType.StartTranslationKey), 10f);
            
            SoundManager.Instance.PlayEffect(_worldEventAudioClip);
            
            // The upper bound is exclusive, so the cooldown lies between min and max minus one, or
            // equals min when the two are equal.
            _ticksCooldown = Random.Range(_minTicksCooldown, _maxTicksCooldown);
        }

        public (List<ResourceBase> resources, float newPrice, int ticksLeft, BuyHistoryType type, string
            endTranslationKey, string startTranslationKey) GetActiveEvent()
        {
            return activeEvent;
        }

        public void CallWorldEventChanged((List<ResourceBase> resources, float newPrice, int ticksLeft, BuyHistoryType type, string endTranslationKey, string startTranslationKey) activeEvent)
        {
            WorldEventChanged?.Invoke(this, activeEvent);
        }

        /// <summary>
        /// The whole tuple is saved with its remaining ticks, so a loaded event continues its
        /// countdown.
        /// </summary>
        public object OnSave()
        {
            return activeEvent;
        }

        /// <summary>
        /// Replaces the tuple without raising WorldEventChanged and leaves the cooldown unchanged.
        /// </summary>
        public void OnLoad(SaveData saveData)
        {
            activeEvent = saveData.currentEvent;
        }
    }
}

/*
 * Lists MarriageResults through the base spawner window and passes each spawned row its result;
 * the ItemAdded handler is attached in Start and detached in OnDestroy.
 */
using Marriage;
using UnityEngine;

namespace RensaTro.WorldMap
{
    public class MarriageHistoryUIManager : BaseListSpawnerWindow<MarriageResult>
    {
        private void Start()
        {
            ItemAdded += OnItemAddedToList;
        }

        private void OnDestroy()
        {
            ItemAdded -= OnItemAddedToList;
        }

        private void OnItemAddedToList(object sender, (MarriageResult item, GameObject go) e)
        {
            e.go.GetComponent<MarriageHistoryUIItem>().Init(e.item);
        }
    }
}

/*
 * Window for a recreation area that lists every route from RouteManager, filtered by a
 * case-insensitive name match and sorted by a key, with buttons to hire or fire workers for the
 * area. Awake subscribes to worker, list and tick events; Initialize binds the area, clears the
 * filter and builds the list. New list items get their summary initialized with the route and the
 * area id, and changed items are refreshed with the same pair.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using DefaultNamespace;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RensaTro.UI.Windows
{
    public class RecreationAreaWindow : BaseListSpawnerWindow<Route>
    {
        [SerializeField] private Button _hireWorker;
        [SerializeField] private Button _fireWorker;
        public TMP_InputField routeNameFilter;
        private RecreationArea _recreationArea;
        /// <summary>
        /// Sort key for FilterBy; only "name" is ever set here.
        /// </summary>
        private string _lastOrderedBy = "name";
        private List<Route> _allRoutes;
        
        private void Awake()
        {
            _hireWorker.onClick.AddListener(HireWorker);
            _fireWorker.onClick.AddListener(FireWorker);
            WorkerManager.Instance.WorkerAssignmentChanged += WorkerAssignmentChanged;
            ItemAdded += OnItemAddedToList;
            ItemChanged += OnItemChanged;
            EventManager.Instance.Tick += OnTick;
        }

        /// <summary>
        /// Every tick reloads all routes and overwrites the list items, with the routes matching
        /// the name filter sorted by the current key.
        /// </summary>
        private void OnTick(object sender, System.EventArgs e)
        {
            UpdateVisuals();
        }

        public void Initialize(RecreationArea recreationArea)
        {
            Initialize();
            _recreationArea = recreationArea;
            // Clears the filter without notifying, so FilterChanged does not run from this reset.
            routeNameFilter.SetTextWithoutNotify("");
            routeNameFilter.onValueChanged.AddListener(FilterChanged);
            _allRoutes = RouteManager.Instance.GetAllRoutes().ToList();
            InitializeList(FilterBy(_allRoutes, _lastOrderedBy));
            // Calls the handler directly with the current worker counts so the fire button starts
            // in the right state.
            WorkerAssignmentChanged(this, WorkerManager.Instance.GetWorkers());
        }

        void UpdateVisuals()
        {
            _allRoutes = RouteManager.Instance.GetAllRoutes().ToList();
            var filter = routeNameFilter.text.ToLower();
            // Both sides are lowercased, so matching ignores case and an empty filter keeps every
            // route; this path uses OverrideListItems where FilterChanged uses InitializeList.
            OverrideListItems(FilterBy(_allRoutes.Where(x => x.Name.ToLower().Contains(filter)), _lastOrderedBy));
        }

        void FilterChanged(string filter)
        {
            // Filters the routes cached by the last tick or Initialize rather than fetching them
            // again.
            var orderedRoutes = _allRoutes.Where(x => x.Name.ToLower().Contains(filter.ToLower()));
            InitializeList(FilterBy(orderedRoutes, _lastOrderedBy));
        }
        
        List<Route> FilterBy(IEnumerable<Route> routes, string filter)
        {
            // Example: "paused" orders false before true, so running routes come first; an unknown
            // key keeps the source order.
            var orderedRoutes = filter switch
            {
                "name" => routes.OrderBy(x => x.Name).ToList(),
                "workers" => routes.OrderBy(x => x.AssignedWorkers).ToList(),
                "runs" => routes.OrderBy(x => x.AmountOfRuns).ToList(),
                "duration" => routes.OrderBy(x => x.EstimatedTime).ToList(),
                "paused" => routes.OrderBy(x => x.Paused).ToList(),
                _ => routes.ToList()
            };
            return orderedRoutes;
        }
        
        void OnItemAddedToList(object sender, (Route route, GameObject obj) e)
        {
            var summary = e.obj.GetComponent<ExtendedRouteSummary>();
            summary.Initialize(e.route, _recreationArea._id); 
            // The delete button destroys only this summary object.
            summary._deleteRouteButton.onClick.AddListener(() => DeleteEntry(summary));
        }
        
        void OnItemChanged(object sender, (Route route, GameObject obj) e)
        {
            var summary = e.obj.GetComponent<ExtendedRouteSummary>();
            summary.UpdateVisuals(e.route, _recreationArea._id); 
        }

        private void DeleteEntry(RouteSummary summary)
        {
            Destroy(summary.gameObject);
        }
        
        private void WorkerAssignmentChanged(object sender, (int amount, int max) e)
        {
            // Firing is allowed only while at least one worker is assigned; the hire button is
            // left as is.
            _fireWorker.interactable = e.amount > 0;
        }

        private void OnDestroy()
        {
            ItemAdded -= OnItemAddedToList;
            WorkerManager.Instance.WorkerAssignmentChanged -= WorkerAssignmentChanged;
            routeNameFilter.onValueChanged.RemoveAllListeners();
            _hireWorker.onClick.RemoveAllListeners();
            _fireWorker.onClick.RemoveAllListeners();
            EventManager.Instance.Tick -= OnTick;
        }

        void HireWorker()
        {
            WorkerManager.Instance.TryHireWorker(_recreationArea);
        }

        void FireWorker()
        {
            WorkerManager.Instance.FireWorker(_recreationArea);
        }
    }
}

/*
 * Map marker for a faction that grows and rises above its siblings while the pointer is over it.
 * It opens the faction's details pane on a primary interact press, but only while hovered.
 */
using RensaTro;
using RensaTro.Enums;
using RensaTro.WorldMap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Events;

public class WorldMapItemUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private bool _dontIgnoreAlphaForHit;
    [SerializeField]
    private Faction _faction;
    [SerializeField] 
    private WorldMapUI worldMapUI;
    
    private RectTransform _rect;
    private Image _image;
    
    private int _myIndex;
    private bool _isSelected;
    
    private void Start()
    {
        _rect = GetComponent<RectTransform>();
        _image = GetComponent<Image>();
        _myIndex = _rect.GetSiblingIndex();
        
        if (!_dontIgnoreAlphaForHit)
        {
            // Clicks on pixels below half opacity then fall through to whatever lies behind.
            _image.alphaHitTestMinimumThreshold = 0.5f;
        }
    }

    private void OnEnable()
    {
        // Every enabled marker hears every press, and the hover flag in FactionClicked picks the
        // one that reacts.
        EventManager.Instance.InputAction += OnInputAction;
    }

    private void OnDisable()
    {
        EventManager.Instance.InputAction -= OnInputAction;
    }

    private void OnInputAction(object sender, InputActionEventArgs eventArgs)
    {
        if (eventArgs.MatchesButtonDown(InputAction.InteractPrimary))
        {
            FactionClicked();
        }
    }

    void FactionClicked()
    {
        if (_isSelected)
        {
            worldMapUI.ShowDetailsPane(_faction, _image);
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Drawing last puts the enlarged marker on top, and the sibling index saved in Start
        // restores its place on exit.
        _rect.SetAsLastSibling();
        _isSelected = true;
        
        LeanTween.scale(_rect, new Vector3(1.3f, 1.3f, 0.3f), .1f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _rect.SetSiblingIndex(_myIndex);
        _isSelected = false;
        
        LeanTween.scale(_rect, new Vector3(1f, 1f, 1f), .1f);
    }
}

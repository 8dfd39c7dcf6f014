/*
 * Adds a pressed look to a Unity UI Button. Its pointer callbacks all go through OnEvent, which
 * tracks a small press state, nudges the first child's icon down while pressed, and raises static
 * clicked and released events for listeners. Buttons marked activable flip an on/off state on each
 * release, swapping in activatedSprite and a slightly lower icon rest position. While the Button
 * is not interactable, every pointer event is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ButtonDef : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler, IPointerEnterHandler
{
	/// <summary>
	/// Raised on each left press of any interactable ButtonDef, so listeners cannot tell which
	/// button fired it.
	/// </summary>
	public delegate void ButtonClicked ();
	public static event ButtonClicked onButtonClicked;
	/// <summary>
	/// Raised once per left release handled by any interactable ButtonDef, after its sprites and
	/// icon have been reset.
	/// </summary>
	public delegate void ButtonReleased ();
	public static event ButtonReleased onButtonReleased;
	private Button mButton;
	private GameObject mGameObject;
	private SpriteState activatedSpriteState = new SpriteState ();
	private SpriteState normalSpriteState = new SpriteState ();
	private RectTransform iconRt;
	private Vector2 iconStartPos;
	private Vector2 iconNormalPos;
	private Vector2 iconPressedPos;
	/// <summary>
	/// When true, each release toggles isActivated and swaps between normal and activated sprites;
	/// when false, the normal sprites are always used.
	/// </summary>
	public bool isActivable = false;
	private Vector2 iconActivatedPos;
	public Sprite activatedSprite;
	private Sprite normalSprite;
	private ButtonState state;
	private bool isActivated = false;

	// Use this for initialization
	void Awake ()
	{
		// Child 0 must be the icon; its scene position becomes the rest position that every offset
		// is measured from.
		iconRt = transform.GetChild (0).GetComponent<RectTransform> ();
		mButton = GetComponent<Button> ();
		mGameObject = gameObject;
		iconStartPos = iconRt.anchoredPosition;
		iconNormalPos = iconStartPos;
		iconPressedPos = iconStartPos;
		// The pressed icon sits 6 units below rest and the activated icon 3 below; a rest y of 10
		// gives 4 when pressed and 7 when activated.
		iconPressedPos.y -= 6f;
		iconActivatedPos = iconStartPos;
		iconActivatedPos.y -= 3;
		normalSprite = mButton.image.sprite;
		normalSpriteState = mButton.spriteState;
		// The activated state keeps the Button's other sprites and replaces only the highlighted
		// one.
		activatedSpriteState = mButton.spriteState;
		activatedSpriteState.highlightedSprite = activatedSprite;
	}

	void Start ()
	{
		// Runs in Start so the tint matches whatever interactable value the Button had in the
		// scene.
		SetIsInteractable (mButton.interactable);
	}

	public void SetIsInteractable (bool isInteractable)
	{
		// Tints both the background and the icon child; re-enabling restores both to white.
		GetComponent<Button> ().interactable = isInteractable;
		if (isInteractable) {
			GetComponent<Image> ().color = Color.white;
			transform.GetChild (0).GetComponent<Image> ().color = Color.white;
		} else {
			GetComponent<Image> ().color = new Color (0.55f, 0.55f, 0.4f);
			transform.GetChild (0).GetComponent<Image> ().color = new Color (0.55f, 0.55f, 0.55f);
		}
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// Right and middle clicks are ignored, so only left presses move the icon or fire events.
		if (eventData.button != PointerEventData.InputButton.Left)
			return;
		OnEvent (ButtonEvent.PRESSED);
	}

	/// <summary>
	/// pointerPress is the object that received the current press, which separates crossing the
	/// edge while holding this button from plain hovering.
	/// </summary>
	public void OnPointerExit (PointerEventData eventData)
	{
		//IF IN PRESS TRIGGER, IF NOT IN NORMAL TRIGGER
		if (eventData.pointerPress == mGameObject)
			OnEvent (ButtonEvent.EXITEDPRESSED);
		else
			OnEvent (ButtonEvent.EXITED);
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
			return;
		OnEvent (ButtonEvent.RELEASED);
	}

	public void OnPointerEnter (PointerEventData eventData)
	{
		//IF IN PRESS TRIGGER, IF NOT IN HIGHLIGHT TRIGGER
		if (eventData.pointerPress == mGameObject)
			OnEvent (ButtonEvent.ENTEREDPRESSED);
		else
			OnEvent (ButtonEvent.ENTERED);
	}

	private void OnEvent (ButtonEvent bEvent)
	{
		// A disabled button keeps whatever state and icon offset it had when it was disabled.
		if (!mButton.IsInteractable ())
			return;
	
		switch (bEvent) {
		case ButtonEvent.PRESSED:
			SwitchState (ButtonState.PRESSED);
			iconRt.anchoredPosition = iconPressedPos;
			if (onButtonClicked != null)
				onButtonClicked ();
			break;
		case ButtonEvent.EXITEDPRESSED:
			// Only a press that started here counts; leaving after a plain hover does nothing in
			// this branch.
			if (state == ButtonState.PRESSED) {
				SpriteState spriteState = mButton.spriteState;
				// While the pointer is dragged off, the highlighted sprite is swapped for the
				// pressed one so the button keeps looking pressed; ResetSprites on release
				// restores the saved sprite state.
				spriteState.highlightedSprite = mButton.spriteState.pressedSprite;
				mButton.spriteState = spriteState;
				
				iconRt.anchoredPosition = iconPressedPos;
				SwitchState (ButtonState.EXITEDPRESSED);
			}
			break;
		case ButtonEvent.EXITED:
			iconRt.anchoredPosition = iconStartPos;
			SwitchState (ButtonState.NORMAL);
			break;
		case ButtonEvent.ENTERED:
			SwitchState (ButtonState.HIGHLIGHTED);
			break;
		case ButtonEvent.ENTEREDPRESSED:
			iconRt.anchoredPosition = iconPressedPos;
			SwitchState (ButtonState.PRESSED);
			break;
		case ButtonEvent.RELEASED:		
			// The toggle comes first, so ResetSprites and the icon reset below already use the new
			// activated state.
			SwitchActivatedState ();
			ResetSprites ();
			//RESET ICON POS
			iconRt.anchoredPosition = iconStartPos;
			//RELEASE WHILE EXITED PRESSED => FULLY RELEASE
			if (state == ButtonState.EXITEDPRESSED) {
				// Releasing off the button skips the Button's own click handling, so onClick is
				// invoked here; dragging back in first returns the state to PRESSED and takes the
				// other branch.
				mButton.onClick.Invoke ();
				SwitchState (ButtonState.NORMAL);
			} else {
				SwitchState (ButtonState.HIGHLIGHTED);
			}
			if (onButtonReleased != null)
				onButtonReleased ();
			break;
		}
	}
	
	private void SwitchState (ButtonState bState)
	{
		state = bState;
	}

	public void SwitchActivatedState ()
	{
		// Non-activable buttons ignore the toggle, so callers need not check isActivable.
		if (isActivable)
			SetActivatedState (!isActivated);
	}

	public void Reinit ()
	{
		SetActivatedState (false);
	}

	private void ResetSprites ()
	{
		// This also moves the rest position, so every later return to rest lands on the activated
		// or normal spot.
		if (isActivated && isActivable) {
			mButton.image.sprite = activatedSprite;
			mButton.spriteState = activatedSpriteState;
			iconStartPos = iconActivatedPos;
		} else {
			mButton.image.sprite = normalSprite;
			mButton.spriteState = normalSpriteState;
			iconStartPos = iconNormalPos;
		}
	}

	public void SetActivatedState (bool nIsActivated)
	{
		isActivated = nIsActivated;
		ResetSprites ();
		// Moves the icon to the new rest position at once instead of waiting for the next release.
		iconRt.anchoredPosition = iconStartPos;
	}
	
	private enum ButtonEvent
	{
		ENTERED,
		ENTEREDPRESSED,
		PRESSED,
		EXITED,
		EXITEDPRESSED,
		RELEASED,
	}
	
	private enum ButtonState
	{
		NORMAL,
		HIGHLIGHTED,
		PRESSED,
		EXITEDPRESSED,
	}
}

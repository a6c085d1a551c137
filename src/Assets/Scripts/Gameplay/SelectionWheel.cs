/*
 * Drives the power-up selection wheel. Start finds scene objects by tag, registers the three
 * power-ups keyed by PowerUpIndex and links each one to its icon slot. It subscribes to
 * end-of-turn events and to both players' power-up changes, then hides itself. When SelectOption
 * is called, it raycasts the UI under the mouse and stores the chosen power-up, or -1 for none, on
 * the acting player. It also sets the cursor helper icon and hides the wheel. Online, the acting
 * player is the local ChosenPlayer, and a joining client also sends the choice to the server.
 */
using MutatorNamespace;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectionWheel : Unity.Netcode.NetworkBehaviour
{
	/// <summary>
	/// Keyed by each mutator's PowerUpIndex, which is also used as the option index of the wheel
	/// buttons.
	/// </summary>
	private Dictionary<int, IInteractiveMutator> options = new Dictionary<int, IInteractiveMutator>();
	private EventSystem eventSystem = null;
	private GraphicRaycaster graphicRaycaster = null;
	private PointerEventData pointerEventData = null;
	private IInteractiveMutator selectedOption;
	/// <summary>
	/// Indexed by PowerUpIndex, so the three power-ups need indexes 0 to 2.
	/// </summary>
	private SelectionWheelOption[] selectionWheelOptions = new SelectionWheelOption[3];
	[SerializeField]
	private Image backImage = null;
	private GameManager gameManager = null;
	private MutatorManager mutatorManager = null; 
	private CursorScript cursorScript = null;

	public void AddOption(IInteractiveMutator option)
	{
		// An option already present is skipped. A different option with an existing key would make
		// Dictionary.Add throw.
		if (!options.ContainsValue(option))
		{
			options.Add(option.PowerUpIndex, option);
		}
	}

	public void SelectOption()
	{
		pointerEventData = new PointerEventData(eventSystem);
		pointerEventData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		graphicRaycaster.Raycast(pointerEventData, results);
		// The first hit carrying a SelectionWheelOption wins. If nothing is hit, the previous
		// selection stays.
		foreach(var result in results)
		{
			SelectionWheelOption selectionWheelOption = result.gameObject.GetComponent<SelectionWheelOption>();

			if (selectionWheelOption == null)
			{
				continue;
			}

			ChangeSelectedOption(selectionWheelOption.OptionIndex);
			break;
		}

		// -1 means no power-up is selected.
		int selectedPowerUp = selectedOption?.PowerUpIndex ?? -1;
		Sprite selectedPowerUpIcon = (selectedOption as Mutator)?.Icon;
		cursorScript.ChangeHelperIcon(selectedPowerUpIcon);

		if (!MatchmakingSystem.IsOnline)
		{
			gameManager.WhoseTurnIsIt.SelectPowerUp(selectedPowerUp);
		}
		else
		{
			gameManager.ChosenPlayer.SelectPowerUp(selectedPowerUp);

			if (MatchmakingSystem.IsJoiningClient)
			{
				// The player's name is sent along with the index so the server can apply the
				// choice to the matching player.
				gameManager.ChosenPlayer.SelectPowerUpServerRpc(gameManager.ChosenPlayer.Name, selectedOption?.PowerUpIndex ?? -1);
			}
		}

		gameObject.SetActive(false);
	}

	public void RefreshPowerUpIcons()
	{
		foreach(var option in options)
		{
			// A null entry in the acting player's PowerUps means that power-up is not held, so its
			// button is disabled.
			IInteractiveMutator mutator = gameManager.WhoseTurnIsIt.PowerUps[option.Value.PowerUpIndex];
			UpdateOption(option.Key, mutator != null);
		}
	}

	public void RefreshBackButton()
	{
		// The manager is looked up lazily because this may run before Start has cached it.
		if(!gameManager)
		{
			gameManager = GameObject.FindGameObjectWithTag("Game Manager")?.GetComponent<GameManager>();
		}

		if (!gameManager || !backImage)
		{
			return;
		}

		if (!MatchmakingSystem.IsOnline)
		{
			backImage.sprite = gameManager.WhoseTurnIsIt.Sprite;
		}
		else
		{
			backImage.sprite = gameManager.ChosenPlayer.Sprite;
		}
	}

	private void Start()
	{
		// Order matters: components must be found before options are added, and icon slots must be
		// filled before RefreshPowerUpIcons uses them.
		FindComponents();
		AddOption(mutatorManager.BridgeGapPowerUp);
		AddOption(mutatorManager.BombPowerUp);
		AddOption(mutatorManager.FlingPowerUp);
		selectionWheelOptions[mutatorManager.BridgeGapPowerUp.PowerUpIndex] = GameObject.FindGameObjectWithTag("Bridge Gap Selection Wheel Icon").GetComponent<SelectionWheelOption>();
		selectionWheelOptions[mutatorManager.BombPowerUp.PowerUpIndex]	    = GameObject.FindGameObjectWithTag("Bomb Selection Wheel Icon").GetComponent<SelectionWheelOption>();
		selectionWheelOptions[mutatorManager.FlingPowerUp.PowerUpIndex]		= GameObject.FindGameObjectWithTag("Fling Selection Wheel Icon").GetComponent<SelectionWheelOption>();
		gameManager.EndTurnEvent.AddListener(SelectNothing);
		gameManager.Cross.PowerUpStateChanged.AddListener(PowerUpStateChanged);
		gameManager.Circle.PowerUpStateChanged.AddListener(PowerUpStateChanged);
		RefreshPowerUpIcons();
		RefreshBackButton();
		ChangeSelectedOption(-1);
		gameObject.SetActive(false);
	}

	private void FindComponents()
	{
		eventSystem = GameObject.FindGameObjectWithTag("Canvas").GetComponent<EventSystem>();
		graphicRaycaster = GameObject.FindGameObjectWithTag("Canvas").GetComponent<GraphicRaycaster>();
		gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
		mutatorManager = GameObject.FindGameObjectWithTag("Mutator Manager").GetComponent<MutatorManager>();
		cursorScript = GameObject.FindGameObjectWithTag("Cursor Helper Icon").GetComponent<CursorScript>();
	}

	private void PowerUpStateChanged(int playerIndex, int powerUpIndex, bool collected)
	{
		// Online, changes to the other player's power-ups are ignored so the wheel shows only the
		// local player's state.
		if (powerUpIndex == -1 || (MatchmakingSystem.IsOnline && playerIndex != gameManager.ChosenPlayer.Index))
		{
			return;
		}

		if (!gameManager)
		{
			gameManager = GameObject.FindGameObjectWithTag("Game Manager")?.GetComponent<GameManager>();

			if(!gameManager)
			{
				return;
			}
		}

		UpdateOption(powerUpIndex, collected);
	}

	private void UpdateOption(int optionIndex, bool selectable)
	{
		if (selectionWheelOptions[optionIndex] == null || selectionWheelOptions[optionIndex].Button == null || selectionWheelOptions[optionIndex].Icon == null)
		{
			return;
		}

		selectionWheelOptions[optionIndex].Button.interactable = selectable;
		// An unavailable power-up shows as a black silhouette.
		selectionWheelOptions[optionIndex].Icon.color = selectable ? Color.white : Color.black;
	}

	private void ChangeSelectedOption(int optionIndex)
	{
		if (optionIndex == -1)
		{
			selectedOption = null;
		}

		// TryGetValue sets selectedOption to null for any missing key, so -1 or an unknown index
		// clears the selection.
		options.TryGetValue(optionIndex, out selectedOption);
	}

	private void SelectNothing()
	{
		ChangeSelectedOption(-1);
	}
}

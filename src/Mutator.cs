/*
 * Holds the on/off state shared by the mutators and the board helpers they use. The button handler
 * tries Enable and falls back to Disable, so one press toggles. Both go through ToggleActiveState,
 * which subclasses extend. ClearCounters and RandomFreeTile read gameManager, which this class
 * never sets, so a subclass must assign it before either is called.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

namespace MutatorNamespace
{
    public abstract class Mutator : NetworkBehaviour
    {
        public enum InteractiveTypes
        {
            BridgeGapMutator,
            BombMutator,
            FlingMutator
        }

        /* ---------- VARIABLES ---------- */
        [SerializeField]
        [Tooltip("The button in the game scene that switches the mutator on and off.")]
        protected Button mutatorButton = null;

        [SerializeField]
        [Tooltip("The icon of the mutator's power-up.")]
        private Sprite icon = null;
        public Sprite Icon { get { return icon; } }

        /// <summary>
        /// Only ToggleActiveState changes this, and a mutator starts off.
        /// </summary>
        protected bool isEnabled = false;
        public bool IsEnabled { get { return isEnabled; } }

        protected GameManager gameManager = null;

        /* ---------- METHODS ---------- */
        public void OnMutatorButtonPressed()
        {
            // When off, Enable turns the mutator on. When on, Enable returns false and Disable
            // turns it off.
            if (!Enable())
            {
                Disable();
            }
        }

        public virtual void ResetMutator()
        {
        }
        public virtual void GenerateCounters()
        {
        }

        protected virtual void Awake()
        {
        }
        protected virtual void Start()
        {
        }
        protected virtual void Update()
        {
        }

        /// <summary>
        /// Switches the mutator on.
        /// </summary>
        /// <returns>False if it was on already.</returns>
        protected virtual bool Enable()
        {
            if (isEnabled)
            {
                return false;
            }

            ToggleActiveState();
            return true;
        }
        /// <summary>
        /// Switches the mutator off.
        /// </summary>
        /// <returns>False if it was off already.</returns>
        protected virtual bool Disable()
        {
            if (!isEnabled)
            {
                return false;
            }

            ToggleActiveState();
            return true;
        }
        /// <summary>
        /// Flips the mutator's state and shows it on its button.
        /// </summary>
        protected virtual void ToggleActiveState()
        {
            isEnabled = !isEnabled;
            mutatorButton.image.color = isEnabled ? Color.white : Color.grey;
        }

        /* ---------- UTILITY ---------- */
        /// <summary>
        /// Removes the mutator's pickups from the board.
        /// </summary>
        protected void ClearCounters()
        {
            foreach (Cell cell in gameManager.Cells)
            {
                // For a mutator without the interface, the right side is a null int?, and the
                // comparison is then false, so nothing is removed. For FlingMutator, every counter
                // with PowerUpIndex 2 is destroyed.
                if (cell.Counter && cell.Counter.PowerUpIndex == (this as IInteractiveMutator)?.PowerUpIndex)
                {
                    Destroy(cell.Counter.gameObject);
                }
            }
        }

        protected Cell RandomFreeTile()
        {
            Cell[] freeTiles = System.Array.FindAll(gameManager.Cells, cell => !cell.Counter);
            // The int Range never returns its max, so with 4 free cells the index is 0 to 3. With
            // no free cell, Range(0, 0) gives 0 and indexing the empty array throws, so callers
            // need at least one empty cell.
            return freeTiles[Random.Range(0, freeTiles.Length)];
        }
    }
}

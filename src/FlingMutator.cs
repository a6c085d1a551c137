/*
 * Places this mutator's pickup counter and handles its power-up, which flings a player's counter.
 * Use takes an active cross or circle on the pressed tile and moves it to a random free tile in a
 * coroutine. It then has Solutions check the counters whose scoring waited for the move. The
 * player's own counter is never placed on the pressed tile, whether or not the use succeeds.
 * Reset, Disable, GenerateCounters and ToggleActiveState follow the same pattern as
 * BridgeGapMutator.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MutatorNamespace
{
    public class FlingMutator : Mutator, IInteractiveMutator
    {
        /* ---------- IMPLEMENT FROM THE INTERFACE ---------- */
        // Variables
        public InteractiveTypes InteractiveType { get { return InteractiveTypes.FlingMutator; } set { } } // Nada, but required...
        /// <summary>
        /// ClearCounters matches 2 against each counter's PowerUpIndex, and RemovePowerUp is given
        /// 2.
        /// </summary>
        public int PowerUpIndex { get { return 2; } set { } } // Nada, but required...
        public int PreviousPlayerToGetPowerUp { get; set; } = -1;
        [SerializeField, Range(0, 100)]
        private int spawnChance = 5;
        public int SpawnChance { get { return spawnChance; } set { } }

        [SerializeField]
        private GameObject flingCounterPrefab = null;

        [SerializeField]
        private Image crossesFlingImage = null;
        public Image CrossesPowerUpIcon { get { return crossesFlingImage; } set { } }
        [SerializeField]
        private Image circlesFlingImage = null;
        public Image CirclesPowerUpIcon { get { return circlesFlingImage; } set { } }

        [SerializeField]
        [Tooltip("The sound to play when the mutator's power-up is used.")]
        private AudioClip onUseSound = null;
        public AudioClip OnUseSound { get { return onUseSound; } set { } }

        [SerializeField]
        [Tooltip("The particle effect to spawn when the mutator is used.")]
        private GameObject onUseParticleEffect = null;
        public GameObject OnUseParticleEffect { get { return onUseParticleEffect; } set { } }

        /* ---------- FLING MUTATOR SPECIFIC ---------- */
        private Solutions solutions = null;

        /* ---------- METHODS ---------- */
        // Overrides
        public override void ResetMutator()
        {
            if (MatchmakingSystem.IsJoiningClient)
            {
                return;
            }

            IInteractiveMutator.RemovePowerUpFromPlayers(this, mutatorButton);
            ClearCounters();
        }
        /// <summary>
        /// Valid on a tile that holds an active player counter, while there is a free tile to fling it to.
        /// </summary>
        public bool IsPlacementValid(Cell pressedTile)
        {
            Counter counter = pressedTile.Counter;
            // The pressed tile holds a counter, so the free-cell check can only pass on other
            // cells. On a board where every cell holds a counter, even an active cross gives
            // false. Passing the check means RandomFreeTile in Fling has a cell to choose.
            return counter && counter.IsActive.Value && (counter.CompareTag("Cross") || counter.CompareTag("Circle"))
                && System.Array.Exists(gameManager.Cells, cell => !cell.Counter);
        }
        public bool Use(int pressedTile, ref bool placePlayerIdentityCounter)
        {
            // Prevent the player's identity from being placed on the tile that was pressed.
            placePlayerIdentityCounter = false;

            // placePlayerIdentityCounter is already false here, so a refused use also keeps the
            // player's counter off the tile, unlike BridgeGapMutator.
            if (!IsEnabled || !IsPlacementValid(gameManager.Cells[pressedTile]))
            {
                return false;
            }

            // StartCoroutine runs Fling up to its first yield at once. The target tile is
            // therefore chosen and the move started before PowerUpUsed raises its event and begins
            // waiting while counters move.
            StartCoroutine(Fling(gameManager.Cells[pressedTile].Counter));
            ((IInteractiveMutator)this).PowerUpUsed(pressedTile);
            return true;
        }
        public override void GenerateCounters()
        {
            if (!IsEnabled || MatchmakingSystem.IsJoiningClient)
            {
                return;
            }

            base.GenerateCounters();
            gameManager.PlaceCounter(flingCounterPrefab, RandomFreeTile().Index);
        }

        protected override void Awake()
        {
            base.Awake();
            crossesFlingImage.color = Color.black;
            circlesFlingImage.color = Color.black;
        }
        protected override void Start()
        {
            base.Start();
            gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
            // Fling calls solutions after every move, and this is the only place it is set.
            solutions = FindAnyObjectByType<Solutions>();
        }

        protected override bool Disable()
        {
            if (!base.Disable())
            {
                return false;
            }

            IInteractiveMutator.RemovePowerUpFromPlayers(this, mutatorButton);
            ClearCounters();
            return true;
        }
        protected override void ToggleActiveState()
        {
            base.ToggleActiveState();
            // isEnabled was flipped by the base call, so the icons match the new state.
            CrossesPowerUpIcon.gameObject.SetActive(isEnabled);
            CirclesPowerUpIcon.gameObject.SetActive(isEnabled);
        }

        /* ---------- UTILITY ---------- */
        /// <summary>
        /// Moves the counter to a random free tile, then scores the counters whose scoring waited for it to land.
        /// </summary>
        /// <param name="counter">The counter to fling.</param>
        private IEnumerator Fling(Counter counter)
        {
            // Yielding a started coroutine waits until MoveToTile has finished, so the scoring
            // below sees the counter on its new tile.
            yield return StartCoroutine(counter.MoveToTile(RandomFreeTile().Index));
            solutions.CheckUncheckedCounters();
        }
    }
}

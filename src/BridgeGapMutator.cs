/*
 * Places this mutator's pickup counter on the board and handles its power-up, which fills a gap
 * with a player's counter. Use destroys an inactive counter on the pressed tile and tells the
 * caller to place the player's counter there. GenerateCounters adds one pickup while the mutator
 * is on, except on a joining client. Switching off and ResetMutator both take the power-up from
 * both players and clear its pickups.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MutatorNamespace
{
    public class BridgeGapMutator : Mutator, IInteractiveMutator
    {
        /* ---------- IMPLEMENT FROM THE INTERFACE ---------- */
        // Variables
        public InteractiveTypes InteractiveType { get { return InteractiveTypes.BridgeGapMutator; } set { } } // Nada, but required...
        /// <summary>
        /// ClearCounters matches 0 against each counter's PowerUpIndex, and RemovePowerUp is given
        /// 0 to take this power-up from a player.
        /// </summary>
        public int PowerUpIndex { get { return 0; } set { } } // Nada, but required...
        public int PreviousPlayerToGetPowerUp { get; set; } = -1;
        [SerializeField, Range(0, 100)]
        private int spawnChance = 5;
        public int SpawnChance { get { return spawnChance; } set { } }

        [SerializeField]
        private GameObject bridgeGapCounterPrefab = null;

        [SerializeField]
        private Image crossesBridgeGapImage = null;
        public Image CrossesPowerUpIcon { get { return crossesBridgeGapImage; } set { } }
        [SerializeField]
        private Image circlesBridgeGapImage = null;
        public Image CirclesPowerUpIcon { get { return circlesBridgeGapImage; } set { } }

        [SerializeField]
        [Tooltip("The sound to play when the mutator's power-up is used.")]
        private AudioClip onUseSound = null;
        public AudioClip OnUseSound { get { return onUseSound; } set { } }

        [SerializeField]
        [Tooltip("The particle effect to spawn when the mutator is used.")]
        private GameObject onUseParticleEffect = null;
        public GameObject OnUseParticleEffect { get { return onUseParticleEffect; } set { } }

        /* ---------- METHODS ---------- */
        // Overrides
        public override void ResetMutator()
        {
            if (MatchmakingSystem.IsJoiningClient)
            {
                return;
            }

            // This runs whether or not the mutator is on. Disable does the same work only when it
            // switches from on to off.
            IInteractiveMutator.RemovePowerUpFromPlayers(this, mutatorButton);
            ClearCounters();
        }
        /// <summary>
        /// Valid on a tile that holds an inactive counter: a gap in a line.
        /// </summary>
        public bool IsPlacementValid(Cell pressedTile)
        {
            // Unity's bool conversion of Counter is false for an empty or destroyed slot, and &&
            // then stops before IsActive.Value is read.
            return pressedTile.Counter && !pressedTile.Counter.IsActive.Value;
        }
        public bool Use(int pressedTile, ref bool placePlayerIdentityCounter)
        {
            // A refused use returns before anything is destroyed and leaves
            // placePlayerIdentityCounter as the caller passed it.
            if (!IsEnabled || !IsPlacementValid(gameManager.Cells[pressedTile]))
            {
                return false;
            }

            // The player's counter takes the inactive counter's place.
            Destroy(gameManager.Cells[pressedTile].Counter.gameObject);
            // FlingMutator clears this flag, but here the player's counter goes on the tile the
            // inactive counter was taken from.
            placePlayerIdentityCounter = true;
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
            gameManager.PlaceCounter(bridgeGapCounterPrefab, RandomFreeTile().Index);
        }

        protected override void Awake()
        {
            base.Awake();
            crossesBridgeGapImage.color = Color.black;
            circlesBridgeGapImage.color = Color.black;
        }
        protected override void Start()
        {
            base.Start();
            // gameManager stays null until this runs, so Use, GenerateCounters and ClearCounters
            // need Start to have run first.
            gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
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
            // base.ToggleActiveState has already flipped isEnabled, so the icons follow the new
            // state.
            CrossesPowerUpIcon.gameObject.SetActive(isEnabled);
            CirclesPowerUpIcon.gameObject.SetActive(isEnabled);
        }
    }
}

// Stand-in for the engine's input package (UnityEngine.InputSystem): joining players from a
// prefab, per-player action events with their values, and pads that rumble (printed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly float value;

            public CallbackContext(float value)
            {
                this.value = value;
            }

            public bool performed => value != 0f;

            /// <summary>
            /// Only one float is held, so ReadValue works just for types Convert.ChangeType can
            /// make from a float; reading a Vector2 throws here, unlike the Input System, which
            /// reads vector controls.
            /// </summary>
            public T ReadValue<T>() => (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class InputDevice
    {
    }

    public class Gamepad : InputDevice
    {
        internal string name;

        public float lowFrequency { get; private set; }
        public float highFrequency { get; private set; }

        public void SetMotorSpeeds(float lowFrequencyMotor, float highFrequencyMotor)
        {
            lowFrequency = lowFrequencyMotor;
            highFrequency = highFrequencyMotor;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[rumble] {0}: {1:F2} {2:F2}", name, lowFrequencyMotor, highFrequencyMotor));
        }
    }

    public class PlayerInput : Behaviour
    {
        [Serializable]
        public class ActionEvent : UnityEvent<InputAction.CallbackContext>
        {
            public string actionName;
        }

        internal static readonly List<PlayerInput> all = new List<PlayerInput>();

        public List<ActionEvent> actionEvents = new List<ActionEvent>();
        internal readonly Gamepad pad = new Gamepad();

        public int playerIndex { get; internal set; } = -1;

        public TDevice GetDevice<TDevice>() where TDevice : InputDevice => pad as TDevice;

        private void OnEnable() => all.Add(this);

        private void OnDisable() => all.Remove(this);

        // Wires a handler to an action, as a prefab's events are set up.
        public void AddActionListener(string action, UnityAction<InputAction.CallbackContext> handler)
        {
            ActionEvent e = actionEvents.FirstOrDefault(a => a.actionName == action);
            if (e == null)
            {
                e = new ActionEvent { actionName = action };
                actionEvents.Add(e);
            }
            e.AddListener(handler);
        }

        // For the example and the tests: the pad drives an action with a value (0 is a release).
        public void Fire(string action, float value)
        {
            foreach (ActionEvent e in actionEvents.Where(a => a.actionName == action))
            {
                e.Invoke(new InputAction.CallbackContext(value));
            }
        }
    }

    public class PlayerInputManager : Behaviour
    {
        public GameObject playerPrefab;
        public int maxPlayerCount = -1;
        public UnityEvent<PlayerInput> playerJoinedEvent = new UnityEvent<PlayerInput>();
        [SerializeField] private bool joiningEnabled = true;

        public static PlayerInputManager instance { get; private set; }

        private void OnEnable()
        {
            instance = this;
        }

        public void EnableJoining() => joiningEnabled = true;

        public void DisableJoining() => joiningEnabled = false;

        // For the example and the tests: a pad presses its join button.
        public PlayerInput JoinPlayer()
        {
            PlayerInput.all.RemoveAll(p => p == null);
            if (!joiningEnabled || (maxPlayerCount >= 0 && PlayerInput.all.Count >= maxPlayerCount))
            {
                return null;
            }
            int index = Enumerable.Range(0, int.MaxValue).First(i => PlayerInput.all.All(p => p.playerIndex != i));
            PlayerInput player = Instantiate(playerPrefab).GetComponent<PlayerInput>();
            player.playerIndex = index;
            player.pad.name = "Gamepad " + (index + 1);
            playerJoinedEvent.Invoke(player);
            return player;
        }
    }
}

using UnityEngine; using System.Collections; public class EndGameScreen : MonoBehaviour { private void Start() { } private void Update() { } }

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// \brief Represents an event that is called when the user has finished buying an item 
public class OnPurchaseOverEvent : UnityEvent<string> {}

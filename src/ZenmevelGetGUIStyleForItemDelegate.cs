/*
 * Picks a button style per item; null makes ZenmevelButtonSet use its fallback.
 */
using UnityEngine;

public delegate GUIStyle ZenmevelGetGUIStyleForItemDelegate<T>( T Item );

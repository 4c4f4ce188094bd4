/*
 * Callback signature taking a listener object, one argument and parameters.
 */
using UnityEngine;

public delegate void OnTouchEventHandle(GameObject listener, object args, object[] parameters);

/*
 * Lists sign-in providers; Google is 1, so Apple implicitly becomes 2.
 */
using UnityEngine;

public enum AuthProvider
{
	Google = 1, Apple
}

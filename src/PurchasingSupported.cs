/*
 * Four purchasing-support states: yes, no, pending, or unable to save.
 */
using UnityEngine;

public enum PurchasingSupported
{
	True, 
	False,
	Pending,
	UnableToSave
}

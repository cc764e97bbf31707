/*
 * A Text subclass that only calls the base Awake and adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class Touchable : Text {

protected override void Awake()
    {
        base.Awake();
    }
}

/*
 * Base for value displays driven through SetValue: the value is normalized against
 * minValue..maxValue into perc, and the subclass redraws from it. Awake registers the instance
 * under its instanceName and then runs Setup; OnDestroy unregisters it.
 */
using UnityEngine;


public abstract class BHUD : BInputController {

    protected float perc;

    public float minValue;
    public float maxValue = 16000.0f;

    // Use this for initialization
    void Start()
    {

    }

    protected abstract   void Setup();

    protected abstract void UpdateGUI();

    public void SetValue(float value)
    {
        perc = (value - minValue) / (maxValue - minValue);
        UpdateGUI();
    }

    void OnEnable()
    {
        isActive = true;        
    }

    void OnDisable()
    {        
        isActive = false;        
    }

    protected virtual void  Awake()
    {
        Register();
        
        Setup();        
    }

    void OnDestroy()
    {
        UnRegister();
    }
}

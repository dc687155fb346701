/*
 * Menu scene director that only registers a local FlowService and overrides no start or update
 * logic.
 */
using LordeRix;
using UnityEngine;

public class MainMenuDirector: LocalDirector
{
    public MainMenuDirector()
    {
    }
    
    protected override string GetDirectorName()
    {
        return "MainMenuDirector";
    }
    
    protected override void OnRegisteringLocalServices()
    {
        m_serviceProvider.RegisterService<FlowService>();
    }
}

using System.Collections.Generic;
using UnityEngine;

// The scenes of the build, in build order: each is the list of view descriptions whose objects it holds.
public static class Scenes
{
    public static void Install()
    {
        // Loads the game's assembly so that the view descriptions find its component types.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(CompanyLogoVC).TypeHandle);
        Player.Scenes = new List<KeyValuePair<string, string[]>>
        {
            Scene("Logo", "Scene/Logo/CompanyLogoVC"),
            Scene("Title", "Scene/Title/Global", "Scene/Title/GameManager", "Scene/Title/TitleVC"),
            Scene("CompanyProfile", "Subview/Option/CompanyProfile"),
            Scene("Headquarter", "Scene/Headquarter/HeadquarterVC"),
            Scene("GameMain", "Scene/GameMain/HUD", "Scene/GameMain/ShipActionList", "Scene/GameMain/GameMainManager", "Scene/GameMain/GameMainVC", "Scene/GameMain/ShipModelView", "Scene/GameMain/ShipController"),
            Scene("Port", "Scene/Port/PortVC", "Scene/GameMain/HUD", "Scene/GameMain/ShipModelView"),
            Scene("BuyShip", "Scene/GameMain/HUD", "Scene/GameMain/ShipModelView", "Scene/BuyShip/BuyShipVC", "Scene/BuyShip/BuyShipCameraManager",
                "Scene/BuyShip/0", "Scene/BuyShip/1", "Scene/BuyShip/2", "Scene/BuyShip/3", "Scene/BuyShip/4"),
        };
    }

    static KeyValuePair<string, string[]> Scene(string name, params string[] descriptions)
    {
        return new KeyValuePair<string, string[]>(name, descriptions);
    }
}

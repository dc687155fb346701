/*
 * Advances the shared game to its next customer and updates its progress, then loads the
 * "MainMenu" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LordeRix;

public class PrimitiveChangeToLobby : MonoBehaviour
{
    public void ChangeToLobby()
    {
        Game game = GlobalDirector.Service<GameService>().GetGame();
        game.ActivateNextCustomer();
        game.UpdateProgress();

        GlobalDirector.Service<SceneService>().LoadScene("MainMenu");
    }
}

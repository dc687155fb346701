/*
 * Hand activity contract: a type check, start, stop, per-frame update, item selection, and
 * screen-position touch callbacks.
 */
using UnityEngine;

public interface IHandActivity
{
    bool SupportsActivityType( HandActivityType type );

    void OnStart();

    void OnItemSelected( string selectedItemId );

    void OnUpdate();

    void OnStop();

    void OnInputDown( Vector2 screenPos );
    void OnInputDragged( Vector2 screenPos );
    void OnInputUp();
}

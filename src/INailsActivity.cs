/*
 * Same callbacks as IHandActivity, except that OnItemSelected also receives the LockBank lock type
 * but no automatic-selection flag.
 */
using UnityEngine;

public interface INailsActivity
{
    bool SupportsActivityType( NailsActivityType type );

    void OnStart();

    void OnItemSelected( string selectedItemId, LockBank.LockType lockedByType );

    void OnUpdate();

    void OnStop();

    void OnInputDown( Vector2 screenPos );
    void OnInputDragged( Vector2 screenPos );
    void OnInputUp();
}

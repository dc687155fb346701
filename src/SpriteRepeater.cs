/*
 * On Awake, stacks copies of this object's sprite downward as children and hides the original
 * renderer, so the copies are what shows.
 */
using UnityEngine;
using LordeRix;

public class SpriteRepeater : MonoBehaviour 
{
  SpriteRenderer sprite;

	// Use this for initialization
	void Awake () 
  {
    sprite = GetComponent<SpriteRenderer>();

    Vector2 spriteSize = new Vector2(sprite.bounds.size.x / this.transform.localScale.x, sprite.bounds.size.y / this.transform.localScale.y);

    GameObject newSprite = new GameObject();
    SpriteRenderer newSpriteRenderer = newSprite.AddComponent<SpriteRenderer>();
    newSprite.transform.position = this.transform.position;
    newSpriteRenderer.sprite = sprite.sprite;

    // The copy count is the rounded world height: 3.4 rounds to 3, giving two clones plus the
    // template, each offset by the unscaled sprite height.
    for (int i = 1; i < Mathf.Round(sprite.bounds.size.y); ++i)
    {
      GameObject newClone = GameObject.Instantiate(newSprite);
      newClone.transform.position = this.transform.position - new Vector3 (0.0f, spriteSize.y, 0.0f) * i;
      newClone.transform.parent = this.transform;
    }

    newSprite.transform.parent = this.transform;

    sprite.enabled = false;
	}
}

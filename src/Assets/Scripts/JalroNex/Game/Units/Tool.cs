/*
 * Sets the colour, sprite, visibility and animation speed of a tool through its serialized
 * renderer and animator, which must be assigned first.
 */
using UnityEngine;

namespace JalroNex.Game.Units
{
    public class Tool : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private Animator _animator;

        public void SetColor(Color color) => _spriteRenderer.color = color;

        public void SetSprite(Sprite sprite) => _spriteRenderer.sprite = sprite;

        public void SetEnabled(bool value) => _spriteRenderer.enabled = value;

        public void SetAnimSpeed(float speed) => _animator.speed = speed;
    }
}

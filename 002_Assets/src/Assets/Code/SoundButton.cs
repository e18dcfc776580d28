/*
 * Shows and toggles the mute state for either sound effects or music, chosen by SoundButtonType.
 * Start reads the current flag from SoundManager and picks the sprite. Each click flips the flag,
 * swaps the sprite and writes the new state back to SoundManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Code
{
    public class SoundButton : MonoBehaviour,IPointerClickHandler
    {
        private Image _buttonImage;
        private bool _soundMuted = false;
        public Sprite soundSprite;
        public Sprite mutedSoundSprite;
        public SoundButtonType SoundButtonType;
        
       

        void Awake()
        {
            // Cached here so Start and clicks can swap sprites; the object must carry an Image.
            _buttonImage = GetComponent<Image>();

        }

        // Use this for initialization
        void Start()
        {
            // A type matching neither case leaves _soundMuted false, so the unmuted sprite shows.
            switch (SoundButtonType)
            {
                case SoundButtonType.soundEffectsVolume:
                    _soundMuted = SoundManager.IsSFXMuted;
                    break;
                case SoundButtonType.musicVolume:
                    _soundMuted = SoundManager.IsMusicMuted;
                    break;
            }
            updateSprite();
        }

        public void updateSprite()
        {
          

            if (_soundMuted)
            {
                _buttonImage.sprite = mutedSoundSprite;
            }
            else
            {
                _buttonImage.sprite = soundSprite;
            }
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            _soundMuted = !_soundMuted;
            updateSprite();

            // The sprite is already updated before SoundManager is told, and any other button type
            // changes only the sprite.
            switch (SoundButtonType)
            {
                case SoundButtonType.soundEffectsVolume:
                    SoundManager.SetMuteSFX(_soundMuted);
                    break;
                case SoundButtonType.musicVolume:
                    SoundManager.SetMuteMusic(_soundMuted);
                    break;
            }
        }
    }   
}

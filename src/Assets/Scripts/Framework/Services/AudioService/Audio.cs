/*
 * Plays one named sound effect from the Effect list.
 */
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Assets.Scripts.Framework.Services.AudioService
{
    public interface Audio
    {
        void PlayEffect(Effect effect);
    }
}

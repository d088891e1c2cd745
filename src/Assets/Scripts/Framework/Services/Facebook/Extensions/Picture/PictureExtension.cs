/*
 * Extends ScoredFBUser with a fetch of that user's square picture.
 */
using System;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;
using Facebook;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Picture
{
    public static class PictureExtension
    {
        public static void GetPicture(this ScoredFBUser user, Action<Texture2D> success, Action failure)
        {
            // The path is built from the user's id. In the callback, an error or a missing texture
            // calls failure; otherwise success gets the texture, so exactly one callback runs per
            // response.
            FB.API("/" + user.id + "/picture?type=square", HttpMethod.GET, result =>
            {
                if (result.Error != null || result.Texture == null)
                {
                    failure();
                    return;
                }
                success(result.Texture);
            });
        }
    }
}

// Stand-in for the Facebook SDK: the result handed to a callback.
using UnityEngine;

namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public class FBResult
    {
        public string Error;
        public string Text;
        public Texture2D Texture;
    }
}

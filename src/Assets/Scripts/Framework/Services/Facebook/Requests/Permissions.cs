using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Requests
{
    /// <summary>
    /// Asks the Graph API which permissions the app holds. The request is sent from the
    /// constructor, so creating an instance is enough to start it, and exactly one of the two
    /// callbacks runs when it returns.
    /// </summary>
    public class Permissions
    {
        private readonly Action _failureCallback;
        private readonly Action<string[]> _successCallback;

        public Permissions(Action<string[]> success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;

            FB.API("/me/permissions", HttpMethod.GET, Callback);
        }

        private void Callback(FBResult result)
        {
            //If there was some problem with friend data permission
            //invoke failure callback
            if (result.Error != null)
            {
                _failureCallback.Invoke();
            }
                //Otherwise, parse out permission names from JSON and invoke success callback with them
            else
            {
                string[] permissions = ReadPermissions(result);
                _successCallback.Invoke(permissions);
            }
        }

        /// <summary>
        /// Expects a body shaped like {"data":[{"permission":...}, ...]}. The array keeps the order
        /// of "data", and an empty "data" list gives an empty array.
        /// </summary>
        private string[] ReadPermissions(FBResult fbResult)
        {
            //Deserialize returned JSON dictionary
            var response = (Dictionary<string, object>) Json.Deserialize(fbResult.Text);
            //Get permission data dictionary
            var permissionsDictionary = (List<object>) response["data"];

            //Create array of correct size
            var permissions = new string[permissionsDictionary.Count];

            //Iterate thru permissions and save them to the array
            for (int i = 0; i < permissionsDictionary.Count; ++i)
            {
                Dictionary<string, object> permissionData = (Dictionary<string, object>) permissionsDictionary[i];
                permissions[i] = (string) permissionData["permission"];
            }

            //Return the array
            return permissions;
        }
    }
}

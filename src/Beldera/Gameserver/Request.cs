/*
 * Describes one typed server call: its URL, optional form data, and success and error callbacks
 * that both receive the parsed result. ParseResult has to run before CallSuccess or CallError,
 * since those pass whatever result currently holds.
 */
using System;
using Newtonsoft.Json;
using Beldera.Gameserver.Model;
using UnityEngine;

namespace Beldera.Gameserver {
    public class Request<T>: IRequest where T: IAPIResult,new() {
        public string request; //url of request
        public Action<T> success, error; //result of the call
		public bool IgnoreVersion { get; set; }
        public WWWForm postData;
        public T result;
        public Request(string request, Action<T> success = null, Action<T> error = null, WWWForm postData = null) {
			IgnoreVersion = false;
            this.request = request;
            this.success = success;
            this.error = error;
            this.postData = postData;
        }

        public IAPIResult ParseResult(string result) {
            // A parse exception does not propagate; a fresh T carrying the exception message in
            // error is stored and returned instead, which is why T needs a parameterless
            // constructor.
            try {
                this.result = (T)JsonConvert.DeserializeObject(result, typeof(T));
            } catch(Exception err) {
                this.result = new T() { error = "Failed to parse data: " + err.Message };
            }
            return this.result;
        }

        public void CallError() {
            if(error != null)
                error(result);
        }
        public void CallSuccess() {
            if(success != null)
                success(result);
        }

        //Get the post data. If it doesn't exist, than create a new one
        public WWWForm GetPostData() {
            // The form is created on first use and kept, so later calls add fields to the same
            // form.
            if(postData == null)
                postData = new WWWForm();
            return postData;
        }
    }
}

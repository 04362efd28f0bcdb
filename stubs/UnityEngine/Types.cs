// Stand-in of the Unity engine: its values, log, web requests, UI and event types.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString()
        {
            return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class SpaceAttribute : Attribute
    {
    }

    public class AsyncOperation
    {
        internal Task task;
        public bool isDone { get { return task.IsCompleted; } }
    }
}

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public string sectionName { get; private set; }
        public byte[] sectionData { get; private set; }

        public MultipartFormDataSection(string name, string data)
        {
            sectionName = name;
            sectionData = Encoding.UTF8.GetBytes(data);
        }
    }

    public class DownloadHandler
    {
        public string text = "";
    }

    // A real HTTP request; a form is sent as multipart/form-data.
    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();
        HttpRequestMessage request;
        public DownloadHandler downloadHandler = new DownloadHandler();
        public bool isNetworkError, isHttpError;
        public string error;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { request = new HttpRequestMessage(HttpMethod.Get, uri) };
        }

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            var form = new MultipartFormDataContent();
            foreach (IMultipartFormSection section in multipartFormSections)
                form.Add(new ByteArrayContent(section.sectionData), section.sectionName);
            return new UnityWebRequest { request = new HttpRequestMessage(HttpMethod.Post, uri) { Content = form } };
        }

        public AsyncOperation SendWebRequest()
        {
            return new AsyncOperation { task = Send() };
        }

        async Task Send()
        {
            try
            {
                HttpResponseMessage response = await client.SendAsync(request);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                // Any status outside 200–299 counts as an HTTP error here; Unity sets isHttpError
                // only for codes of 400 and up.
                isHttpError = !response.IsSuccessStatusCode;
                error = isHttpError ? "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase : null;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class InputField : Component
    {
        /// <summary>
        /// A plain field: setting it raises no value-changed event, unlike Unity's InputField.text.
        /// </summary>
        public string text = "";
    }

    public class Image : Component
    {
        /// <summary>
        /// Defaults to transparent black, where Unity's Graphic.color starts white.
        /// </summary>
        public Color color;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}

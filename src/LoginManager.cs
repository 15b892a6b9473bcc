/*
 * Drives the login screen. On start it waits for the API configuration, then either replays a
 * login with the username kept in PlayerPrefs and the password kept in the keychain, or shows the
 * form. A login posts the credentials as JSON. On success it stores the returned token and user
 * details, swaps the login panel for the header, and fetches the events list with that token. The
 * events reply feeds the subscription check and fills Allevents. The loading message doubles as
 * the in-flight flag, and the splash screen stays up until a login fails or the events request
 * finishes.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginManager : Singleton<LoginManager>
{
    /// <summary>
    /// Static, so its value is shared by all instances and survives the scene reload done by
    /// LogOut.
    /// </summary>
    public static bool s_loggedIn; // Variable to track login status
    public TMP_InputField username, password;
    [SerializeField] private GameObject loadingMessage;
    [SerializeField] private GameObject wrongLogin;
    public string UserName, UserNickname, UserEmail;

    private string JWTtoken;

    [SerializeField] private Image _hideShowIcon;
    [SerializeField] private Sprite _eyeOpen;
    [SerializeField] private Sprite _eyeClose;
    public UserEvents Userevents;

    public GameObject LoginPanel, HeaderPanel;
    public List<UserEvent> Allevents = new List<UserEvent>();
    public Button loginButton;

    /// <summary>
    /// Set from the login reply and sent as the bearer token by GetEvents; only this class can
    /// assign it.
    /// </summary>
    public string Token { get; private set; }
    public string UserId { get; private set; }

    /// <summary>
    /// The wrong-login message shows only while this is above zero, so the first failure of a
    /// replayed login stays silent and later failures show it.
    /// </summary>
    private int _InvalidLoginCount = 0;

    [SerializeField] private GameObject _splashImage;

    protected override void Awake()
    {

        base.Awake();
    }

    //Initial Handle Function
    private IEnumerator Start()
    {
        // The splash covers the screen while a stored login may be replayed; OnLoginError or the
        // events handlers hide it again.
        SetActiveSplashScreen(true);

        // Holds every later step, including the replayed login, until APIConfig reports IsLoaded.
        yield return new WaitUntil(() => Singleton<APIConfig>.Instance.IsLoaded);

        Cursor.visible = true; // Show the mouse cursor
        Cursor.lockState = CursorLockMode.None; // Unlock the mouse cursor

        // A saved username means UserLogin ran before, so the password is read back from the
        // keychain under that name and the login is sent with the splash still up.
        if (PlayerPrefs.GetString("userName") != "")
        {
            username.text = PlayerPrefs.GetString("userName");
            password.text = MacKeychain.Load(username.text);

            UserLogin();
        }
        else
        {
            SetActiveSplashScreen(false);
            // With no saved username the count becomes 1 here, so even the first manual failure
            // shows the wrong-login message.
            _InvalidLoginCount++;
        }
    }

    private void Update()
    {
        // Polled every frame, so button state and key handling follow the fields without events.
        Logic_buttons_login();
    }

    //Logic for User Login
    private void Logic_buttons_login()
    {


        if (username == null)
        {
            return;
        }

        // Turns the button on once both fields hold text.
        if (username.text != "" && password.text != "")
        {
            loginButton.interactable = true;
        }

        if (LoginPanel.activeInHierarchy)
        {
            // Move to the next field when tab is hit

            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Tab moves from username to password and from password to the login button; with
                // the button focused it does nothing.
                if (username.isFocused)
                {
                    password.Select();
                }
                else if (password.isFocused)
                {
                    loginButton.Select();
                }
            }
            // Use Enter/Return to submit when both fields are filled
            if (Input.GetKeyDown(KeyCode.KeypadEnter) ||
                Input.GetKeyDown(KeyCode.Return))
            {
                // The same both-filled check as the button, so Enter never posts empty fields;
                // repeated presses are stopped by the loading check in UserLogin.
                if (username.text != "" && password.text != "")
                {
                    UserLogin();
                }
            }
        }

    }

    //Get data from API
    public void UserLogin()
    {
        // A login already on its way is not sent again, so the catalogue is not built twice.
        if (loadingMessage.activeSelf)
        {
            return;
        }

        UserLoginData userData = new UserLoginData
        {
            username = username.text,
            password = password.text
        };
        // Username and keychain password are stored before the reply arrives, so the next Start
        // replays them.
        PlayerPrefs.SetString("userName", username.text);
        PlayerPrefs.SetString("userPass", null); // clears the plain text an earlier version kept here
        MacKeychain.Save(username.text, password.text);
        string json = JsonUtility.ToJson(userData);
        // Shown before the request, so the guard at the top blocks resends until a callback hides
        // it.
        loadingMessage.SetActive(true);

        Dictionary<string, string> headers = new()
        {
            { "Content-Type", "application/json" }
        };

        Singleton<APIManager>.Instance.PostRequest(
            "login",
            json,
            headers,
            OnLoginSuccess,
            OnLoginError
        );
    }



    //Handle Login success
    private void OnLoginSuccess(string response)
    {
        loadingMessage.SetActive(false);
        Response authResponse = JsonUtility.FromJson<Response>(response);
        // Token and UserNickname are set before ProceedToNextState because GetEvents uses the
        // token at once and its handlers pass the nickname to the subscription check.
        Token = authResponse.token;
        UserName = authResponse.user_display_name;
        UserNickname = authResponse.user_nicename;
        UserEmail = authResponse.user_email;

        s_loggedIn = true; // Set login status to true upon successful login

        ProceedToNextState();
    }

    //Handle Login error
    private void OnLoginError(string error)
    {
        loadingMessage.SetActive(false);
        SetActiveSplashScreen(false);
        Debug.LogError($"Exception: {error}. Calling GenerateAndUseFakeToken.");

        if (_InvalidLoginCount > 0)
        {
            wrongLogin.SetActive(true);
        }

        _InvalidLoginCount++;
    }

    //After handling successfull response for LogIn
    private void ProceedToNextState()
    {

        // Proceed to the next state after successful login
        LoginPanel.SetActive(false);
        HeaderPanel.SetActive(true);
        GetEvents();
    }

    private void GenerateAndUseFakeToken()
    {
        loadingMessage.SetActive(false);
        // Generate and use fake token (for testing purposes)
        Token = GenerateFakeJwtToken(); // Method to generate a fake JWT token
        s_loggedIn = true; // Set login status to true after generating fake token
        ProceedToNextState();
    }

    /// <summary>
    /// Builds a three-part string shaped like a JWT: base64 of the header JSON, base64 of the
    /// payload JSON and a fixed signature text, joined by dots; iat is now and exp one hour later,
    /// both in Unix seconds.
    /// </summary>
    private string GenerateFakeJwtToken()
    {
        // Create a fake header, payload, and signature to emulate a JWT
        var header = new Dictionary<string, object>
        {
            { "alg", "HS256" },
            { "typ", "JWT" }
        };

        var payload = new Dictionary<string, object>
        {
            { "sub", "1234567890" },
            { "name", "John Doe" },
            { "iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
            { "exp", DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds() }  // Expiry time, 1 hour from now
        };

        // Convert header and payload to base64 strings
        string encodedHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonUtility.ToJson(header)));
        string encodedPayload = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonUtility.ToJson(payload)));

        // Mock signature string (this would not be secure or valid but is needed for structure)
        string fakeSignature = "fake_signature";

        // Combine header, payload, and fake signature into a JWT-like string
        return $"{encodedHeader}.{encodedPayload}.{fakeSignature}";
    }

    public void GetEvents()
    {
        Dictionary<string, string> headers = new()
        {
            { "Authorization", "Bearer " + Token },
            { "Accept", "application/json" },
            { "Content-Type", "application/json; charset=utf-8" }
        };

        Singleton<APIManager>.Instance.GetRequest(
            "events",
            headers,
            HandleGetEventsSuccess,
            HandleGetEventsError
        );
    }

    private void HandleGetEventsSuccess(byte[] data)
    {
        string result = System.Text.Encoding.UTF8.GetString(data);
        Userevents = JsonConvert.DeserializeObject<UserEvents>(result);

        // Only the first subscription is used; a missing or empty list passes null, the same value
        // the error path sends.
        var subscription = Userevents.subscription != null && Userevents.subscription.Count > 0
            ? Userevents.subscription[0]
            : null;
        Singleton<SubscriptionManager>.Instance.CheckSubscription(subscription, UserNickname);

        // Cleared first, so a repeated fetch replaces the list rather than appending duplicates.
        Allevents.Clear();
        foreach (var item in Userevents.events)
        {
            Allevents.Add(item);
        }
        SetActiveSplashScreen(false);
    }

    private void HandleGetEventsError(string error)
    {
        // SubscriptionManager is called on both outcomes, here with no subscription.
        Singleton<SubscriptionManager>.Instance.CheckSubscription(null, UserNickname);
        Debug.LogError($"Failed to get events: {error}");
        SetActiveSplashScreen(false);
    }

    public void OpenURl(string url)
    {
        Application.OpenURL(url);
    }

    public void LogOut()
    {
        // The keychain entry is keyed by the username, so it is removed while the name is still in
        // PlayerPrefs; reloading the scene then runs Start again.
        MacKeychain.Delete(PlayerPrefs.GetString("userName"));
        PlayerPrefs.SetString("userName", null);
        PlayerPrefs.SetString("userPass", null);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void HideShowPassword()
    {
        if (password.contentType == TMP_InputField.ContentType.Password)
        {
            _hideShowIcon.sprite = _eyeOpen;
            password.contentType = TMP_InputField.ContentType.Standard;
        }
        else
        {
            _hideShowIcon.sprite = _eyeClose;

            password.contentType = TMP_InputField.ContentType.Password;
        }
        // Both calls redraw the field, so the new content type shows without further typing.
        password.ForceLabelUpdate();
        password.text = password.text;
    }

    public void SetActiveSplashScreen(bool active)
    {
        _splashImage.SetActive(active);
    }
}

/// <summary>
/// Field names match the keys of the login reply, because JsonUtility maps JSON keys to fields by
/// name.
/// </summary>
[System.Serializable]
public class Response
{
    public string token;
    public string user_nicename;
    public string user_display_name;
    public string user_email;
}

[System.Serializable]
public class UserLoginData
{
    public string username;
    public string password;
}

[Serializable]
public class UserEvent
{
    public int event_id;
    public string event_title;
    public string event_content;
    public string event_slug;
    public string event_author;
    public DateTime scheduled_time;
    public string event_alhub;
    public string event_type;
    public string event_game;
    public string event_description;
    public string event_host;
    public string event_players;
    public string event_status;
    public string event_token;
    public List<string> event_participant;
    public bool invite_for_event;
}

[Serializable]
public class UserEvents
{
    public List<Subscription> subscription;
    /// <summary>
    /// Starts empty, so a reply without an events key still leaves a list to loop over;
    /// subscription has no default, hence its null check.
    /// </summary>
    public List<UserEvent> events = new List<UserEvent>();
}

[Serializable]
public class Avatar
{
    public string thumb;
}

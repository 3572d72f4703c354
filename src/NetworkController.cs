/*
 * Wraps the game's HTTP API calls in one persistent singleton MonoBehaviour. Most public methods
 * build a GET query string or a POST WWWForm against GameConfig.apiUrl, adding apiKey, the session
 * key and a per-request hashed "secret". Each then starts the shared Request coroutine and returns
 * the UnityWebRequest to the caller. Request waits for the reply, updates the connection flag and
 * the server clock from the Date header, and then runs the method's closure. That closure sends
 * network or HTTP errors to fail, or parses the JSON with JsonUtility and passes one part of it to
 * success. The counter networkCode is shared state: every read of Code advances it, so "code" must
 * be read after "secret" for the two to match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

using static Response;

/// <summary>
/// One instance survives scene loads (see Awake); all requests run as coroutines on it, so every
/// success and fail callback runs on Unity's main thread after a later frame, never during the call
/// that started the request.
/// </summary>
public class NetworkController : SingletonMonoBehaviour<NetworkController>
{
	#region Clans

	/// <summary>
	/// Creates a clan from a name and a description; the response body is never read, so success
	/// gets no data and the caller must fetch the clan separately if it needs it.
	/// </summary>
	public UnityWebRequest ClansCreate( string name, string description, Action success, Action<int, string> fail )
	{
		// POST endpoints carry their arguments in a form body, while api_key always travels in the
		// URL query string.
		WWWForm form = new WWWForm();
		// The usual credential triple: the current session key, then the hashed secret, then the
		// counter that secret was built from.
		form.AddField( "session_key", User.SessionKey );
		// Reading Code raises networkCode by one before hashing; with networkCode at 41 this field
		// carries the hash built from 42.
		form.AddField( "secret", Code );
		// Read right after Code, so it holds the incremented value, 42 in the example above, which
		// is the counter the secret was hashed from. Putting this field before "secret" would send
		// 41 with a secret for 42.
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "name", name );
		form.AddField( "description", description );

		// apiUrl is joined to the route with no separator, so it must end in a slash for the URL
		// to be well formed.
		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/create?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		// The closure captures request and reads its final state only when Request calls it, after
		// the response has arrived.
		Action answerCallback = () =>
		{
			// isNetworkError covers transport failures, where no status arrives and responseCode
			// stays 0; isHttpError covers replies with an error status such as 403 or 500.
			if( request.isNetworkError || request.isHttpError )
			{
				// The status code is narrowed from long to int, so a transport failure reaches
				// fail as (0, error text) and a rejected call as, for example, (403, error text).
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			// Both callbacks are optional; passing null for either silently drops that outcome.
			if( success != null )
				success();
		};
		// StartCoroutine runs Request up to its first yield at once, so SendWebRequest has already
		// been called when this method returns.
		StartCoroutine( Request( request, answerCallback ) );

		// The returned handle lets the caller watch progress or abort; an abort is reported with
		// the text "Request aborted", and Request then skips the callback so neither success nor
		// fail runs.
		return request;
	}
	/// <summary>
	/// Fetches one clan by id and hands success only the nested data.clan object, not the whole
	/// response wrapper.
	/// </summary>
	public UnityWebRequest ClansGet( int clanId, Action<Clan> success, Action<int, string> fail )
	{
		// The query string is built by left-to-right concatenation, so Code is evaluated, and
		// networkCode advanced, before "&code=" reads networkCode; the pair stays consistent
		// exactly as in the POST forms.
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/get?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&clan_id=" + clanId
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			// JsonUtility leaves fields absent from the JSON at their defaults, but malformed text
			// throws; the exception escapes the coroutine, so neither success nor fail is called.
			ClanInfoBody clanBody = JsonUtility.FromJson<ClanInfoBody>( request.downloadHandler.text );

			if( success != null )
				success( clanBody.data.clan );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Pages through the clan list: start and count go straight into the query, and success gets
	/// the whole data object rather than a bare array.
	/// </summary>
	public UnityWebRequest ClansGetList( int start, int count, Action<ClansListData> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/getList?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&start=" + start
			+ "&count=" + count
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			// The whole data object is passed on, so any paging fields the server adds next to the
			// list reach the caller.
			ClansListBody clanBody = JsonUtility.FromJson<ClansListBody>( request.downloadHandler.text );

			if( success != null )
				success( clanBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Buys a clan color by id; only the HTTP status decides success, and the body is ignored.
	/// </summary>
	public UnityWebRequest ClansOwnerBuyColor( int colorId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// This AddField overload takes an int, so the id is sent as its decimal text.
		form.AddField( "color_id", colorId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/buyColor?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Lists the clan colors, passing on the data object of ClansColorListBody; only the session
	/// credentials are sent.
	/// </summary>
	public UnityWebRequest ClansOwnerGetColorList( Action<ClansColorListData> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/getColorList?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString() );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClansColorListBody body = JsonUtility.FromJson<ClansColorListBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Sets the clan's active color by id, using the same form fields as ClansOwnerBuyColor but the
	/// setColor route.
	/// </summary>
	public UnityWebRequest ClansOwnerSetColor( int colorId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "color_id", colorId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/setColor?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Replaces the clan description with the given text; no length or null check happens on the
	/// client side.
	/// </summary>
	public UnityWebRequest ClansOwnerSetDescription( string description, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "description", description );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/setDescription?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Sets the clan message; apart from the route and the "message" field it follows the same
	/// form-and-callback pattern as the description setter.
	/// </summary>
	public UnityWebRequest ClansOwnerSetMessage( string message, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "message", message );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/setMessage?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Levels up the clan with only the credential fields; any cost or rule is decided on the
	/// server, and the client learns only success or the error status.
	/// </summary>
	public UnityWebRequest ClansOwnerLevelUp( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/levelUp?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Dismisses the clan through the owner route; success carries no data, so callers must update
	/// any cached clan state themselves.
	/// </summary>
	public UnityWebRequest ClansOwnerDismiss( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/dismiss?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Hands clan ownership to the member with userId, sent in the "user_id" field.
	/// </summary>
	public UnityWebRequest ClansOwnerChange( int userId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "user_id", userId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/change?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Opens or closes the clan to new applicants, encoding the bool as an integer field.
	/// </summary>
	public UnityWebRequest ClansOwnerSetOpen( bool isOpen, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// The form gets 1 for true and 0 for false, not "True"/"False".
		form.AddField( "is_open", isOpen ? 1 : 0 );
		// Logs the same 1 or 0 that goes into the form, with no other effect.
		Debug.Log( (isOpen ? 1 : 0).ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/setOpen?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Gets the caller's own clan, with no clan id in the query; the server picks it from the
	/// session, and success gets the full data object.
	/// </summary>
	public UnityWebRequest ClansMembersGetClan( Action<ClansMembersGetClanData> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/getClan?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			// The data object is passed on whole, unlike ClansGet, which takes out data.clan.
			ClansMembersGetClanBody clanBody = JsonUtility.FromJson<ClansMembersGetClanBody>( request.downloadHandler.text );

			if( success != null )
				success( clanBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Lists the members of the caller's clan; success receives the data.members array, which is
	/// null if the JSON lacks that field.
	/// </summary>
	public UnityWebRequest ClansMembersGetList( Action<ClanMember[]> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/getList?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
		);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClanMemberListBody clanBody = JsonUtility.FromJson<ClanMemberListBody>( request.downloadHandler.text );

			if( success != null )
				success( clanBody.data.members );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Adds rubies to the clan from the member's side; the amount is a long.
	/// </summary>
	public UnityWebRequest ClansMembersAddRubies( long count, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// WWWForm.AddField has only string and int overloads, so the long is sent as text; an
		// amount such as 5000000000 reaches the server intact instead of being cut to an int.
		form.AddField( "count", count.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/addRubies?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Asks which clan gift is waiting and hands success the bare integer data.clan_gift_type; a
	/// reply without that field yields 0.
	/// </summary>
	public UnityWebRequest ClansMembersGetClanGift( Action<int> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/getClanGift?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
		);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClansMembersGetClanGiftBody giftBody = JsonUtility.FromJson<ClansMembersGetClanGiftBody>( request.downloadHandler.text );

			if( success != null )
				success( giftBody.data.clan_gift_type );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Reports that the clan gift was collected, meant to be sent after ClansMembersGetClanGift;
	/// nothing in this class enforces that order.
	/// </summary>
	public UnityWebRequest ClansMembersGotClanGift( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/gotClanGift?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Leaves the current clan; success carries no data.
	/// </summary>
	public UnityWebRequest ClansMembersExit( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/exit?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Removes a member, chosen by user id, through the owner route clans/owner/members/kick.
	/// </summary>
	public UnityWebRequest ClansOwnerMembersKick( int userId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "user_id", userId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/members/kick?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Lists pending applicants through the owner route and passes on the data.pretenders array,
	/// which has the same ClanMember type as the member list.
	/// </summary>
	public UnityWebRequest ClansOwnerPretendersGetList( Action<ClanMember[]> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/pretenders/getList?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClansPretendersListBody body = JsonUtility.FromJson<ClansPretendersListBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data.pretenders );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Applies to join the clan with clanId.
	/// </summary>
	public UnityWebRequest ClansPretendersCreate( int clanId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "clan_id", clanId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/pretenders/create?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets the clan the caller has applied to; ClansBody.data is handed over directly as a Clan,
	/// unlike ClansGet's nested data.clan.
	/// </summary>
	public UnityWebRequest ClansPretendersGet( Action<Clan> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/pretenders/get?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClansBody userClanBody = JsonUtility.FromJson<ClansBody>( request.downloadHandler.text );

			if( success != null )
				success( userClanBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Withdraws the caller's own pending application; no clan id is sent, so the server finds it
	/// from the session.
	/// </summary>
	public UnityWebRequest ClansPretendersCancel( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/pretenders/cancel?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Owner-side refusal of one applicant, chosen by user id.
	/// </summary>
	public UnityWebRequest ClansOwnerPretendersCancel( int userId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "user_id", userId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/pretenders/cancel?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Owner-side approval of one applicant, chosen by user id.
	/// </summary>
	public UnityWebRequest ClansOwnerPretendersAccept( int userId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "user_id", userId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/pretenders/accept?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Names a member as co-owner by user id.
	/// </summary>
	public UnityWebRequest ClansOwnerSetCoOwner( int userId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "user_id", userId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/setCoOwner?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Removes the co-owner with no id argument, posting to the clans/owner/cancelCoOwner route.
	/// </summary>
	public UnityWebRequest ClansOnwerCoOwnerCancel( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/cancelCoOwner?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// The argument is sent as "pretender_min_stage" to the setMinHighestStage route, so the value
	/// set is the least highest stage an applicant needs.
	/// </summary>
	public UnityWebRequest ClansOwnerSetPretendersHighestStage( int highestStage, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// The int overload of AddField turns the stage into decimal text.
		form.AddField( "pretender_min_stage", highestStage );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/setMinHighestStage?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Sets the clan's short name through clans/owner/setShortName; no length check happens on the
	/// client.
	/// </summary>
	public UnityWebRequest ClansShortName( string shortName, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "short_name", shortName );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/setShortName?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Reads the clan skills from the owner route clans/owner/skill/list and passes the data object
	/// typed as ClanSkills.
	/// </summary>
	public UnityWebRequest ClansSkillGet( Action<ClanSkills> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/skill/list?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClanSkillsBody listBody = JsonUtility.FromJson<ClanSkillsBody>( request.downloadHandler.text );

			if( success != null )
				success( listBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Upgrades one clan skill by id; any new level must be fetched again with ClansSkillGet.
	/// </summary>
	public UnityWebRequest ClanSkillUpgrade( int skillId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "skill_id", skillId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/skill/upgrade?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Creates an alliance with the given name; success carries no data.
	/// </summary>
	public UnityWebRequest AllianceCreate( string allianceName, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "name", allianceName );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/create?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets the alliance of the caller's clan from clans/alliance/getCurrent and hands over the
	/// data object as an Alliance.
	/// </summary>
	public UnityWebRequest AllianceGet( Action<Alliance> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/getCurrent?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			AllianceBody body = JsonUtility.FromJson<AllianceBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Owner-side invite of another clan, chosen by clan id, into the alliance.
	/// </summary>
	public UnityWebRequest AllianceSendInvite( int clanId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "clan_id", clanId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/owner/sendInvite?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Lists alliance invites addressed to the caller's clan and passes the data object as
	/// AllianceInvites.
	/// </summary>
	public UnityWebRequest AllianceGetInvites( Action<AllianceInvites> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/getInvites?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			AllianceInvitesBody clanBody = JsonUtility.FromJson<AllianceInvitesBody>( request.downloadHandler.text );

			if( success != null )
				success( clanBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Accepts an alliance invite; the id sent is the alliance's, not the invite's.
	/// </summary>
	public UnityWebRequest AllianceAcceptInvite( int allianceId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "alliance_id", allianceId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/accept?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Rejects an alliance invite, chosen by alliance id like AllianceAcceptInvite.
	/// </summary>
	public UnityWebRequest AllianceRejectInvite( int allianceId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "alliance_id", allianceId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/reject?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Owner-side removal of a clan, chosen by clan id, from the alliance.
	/// </summary>
	public UnityWebRequest AllianceKickClan( int clanId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "clan_id", clanId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/owner/kick?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Takes the caller's clan out of its alliance; no id is sent.
	/// </summary>
	public UnityWebRequest AllianceLeave( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/leave?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Owner-side breakup of the whole alliance; no id is sent.
	/// </summary>
	public UnityWebRequest AllianceDismiss( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/owner/dismiss?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Reports alliance damage against a siege and a clan; damage is a float, sent as text.
	/// </summary>
	public UnityWebRequest AllianceAttack( int siegeId, int clanId, float damage, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "siege_id", siegeId );
		form.AddField( "clan_id", clanId );
		// Invariant culture keeps the decimal point, so 12.5 is sent as "12.5" even on a device
		// whose locale would write "12,5".
		form.AddField( "damage", damage.ToString( CultureInfo.InvariantCulture ) );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/attack?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Withdraws an invite the alliance owner sent, chosen by the invited clan's id.
	/// </summary>
	public UnityWebRequest AllianceCancelInvite( int clanId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "clan_id", clanId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/owner/cancelInvite?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Lists invites the alliance owner has sent and passes on the data object as
	/// AllianceSendedInvite.
	/// </summary>
	public UnityWebRequest AllianceGetSentInvites( Action<AllianceSendedInvite> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/alliance/owner/getSentInvites?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			AllianceSendedInvitesBody body = JsonUtility.FromJson<AllianceSendedInvitesBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	#region Donations
	/// <summary>
	/// Gets the donation list of the owner's clan; data arrives as a DonationList.
	/// </summary>
	public UnityWebRequest ClansOwnerGetDonationsList( Action<DonationList> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/getDonationsList?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			DonationListBody body = JsonUtility.FromJson<DonationListBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Same response shape as ClansOwnerGetDonationsList, but narrowed to one member through
	/// user_id on the members route.
	/// </summary>
	public UnityWebRequest ClansOwnerGetUserDonationsList( int userId, Action<DonationList> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/members/getDonationsList?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&user_id=" + userId
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			DonationListBody body = JsonUtility.FromJson<DonationListBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#endregion

	/// <summary>
	/// Raised by the LastRequestDateTime setter with the UTC time taken from a response's Date
	/// header.
	/// </summary>
	public static event Action<DateTime> onLastRequestDateTimeChanged;

	/// <summary>
	/// A public static delegate field, not an event, so any code can assign it and replace every
	/// existing subscriber; Request calls it with the connection state after each logged response.
	/// </summary>
	public static Action<bool> onInternetConnection;

	/// <summary>
	/// Request sets this to true on every completed request and to false only for a DNS failure, so
	/// it reflects the latest response only.
	/// </summary>
	public bool IsInternetConnection { get; private set; }
	/// <summary>
	/// Stays at default(DateTime) until a response with a Date header arrives.
	/// </summary>
	DateTime lastRequestDateTime;
	/// <summary>
	/// Server time of the latest response that had a Date header, handy as a clock the device
	/// cannot change.
	/// </summary>
	public DateTime LastRequestDateTime
	{
		get { return lastRequestDateTime; }
		// Assigning fires onLastRequestDateTimeChanged even when the value is unchanged.
		set
		{
			lastRequestDateTime = value;
			if( onLastRequestDateTimeChanged != null )
				onLastRequestDateTimeChanged( lastRequestDateTime );
		}
	}
	/// <summary>
	/// Makes the per-request secret; because the getter changes networkCode, it must be read
	/// exactly once per request and before networkCode is read for the "code" field.
	/// </summary>
	private string Code
	{
		get
		{
			// The counter moves before hashing, so two reads in a row give secrets for n+1 and
			// then n+2.
			networkCode = networkCode + 1;
			// Hashes the counter's decimal text, hashes the configured GameConfig.networkCode,
			// hashes the two results joined together, and keeps the first 15 characters; the
			// Substring call needs the outer hash to be at least 15 characters long.
			return ( networkCode.ToString().HashMD5() + ( ( string )SingletonScriptableObject<GameConfig>.Instance.networkCode ).HashMD5() ).HashMD5().Substring( 0, 15 );
		}
	}
	/// <summary>
	/// Shared request counter, 0 until SetNetworkCode runs; a long, so it will not overflow in
	/// practice.
	/// </summary>
	long networkCode;

	#region Main

	/// <summary>
	/// Sets the counter directly; the next read of Code then hashes code + 1, so a value of 100
	/// makes the next request send code=101.
	/// </summary>
	public void SetNetworkCode( long code )
	{
		networkCode = code;
	}

	protected override void Awake()
	{
		// Runs the base singleton setup before the object is kept alive across scenes.
		base.Awake();

		// Keeps the object, and so every running request coroutine, alive through scene loads;
		// without it a scene change would stop in-flight requests and their callbacks would never
		// run.
		DontDestroyOnLoad( gameObject );
	}
	/// <summary>
	/// Shared driver for every HTTP method: sends, sorts out connection state and aborts, logs,
	/// records server time, then calls the method's closure, which itself decides between success
	/// and fail.
	/// </summary>
	IEnumerator Request( UnityWebRequest request, Action callback )
	{
		// Suspends the coroutine until the request finishes, whether it succeeds, fails or is
		// aborted.
		yield return request.SendWebRequest();

		// Reset to true first, so any completed exchange, even an HTTP error, counts as connected
		// unless the DNS check below says otherwise.
		IsInternetConnection = true;
		if( request.isNetworkError || request.isHttpError )
		{
			// A responseCode of 0 means no HTTP status was received at all.
			if( request.responseCode == 0 )
			{
				// Only this exact error text marks the device offline; other transport errors,
				// such as timeouts, leave IsInternetConnection true.
				if( request.error== "Cannot resolve destination host" )
				{
					IsInternetConnection = false;
				}
				else if (request.error == "Request aborted")
				{
					// An abort with no status leaves at once: no log, no onInternetConnection call
					// and no closure, so the caller hears nothing back.
					yield break;
				}
			}
		}

		// The format arguments read Code, so logging also advances networkCode: a request sent
		// with code 42 logs NetworkCode 42 and a secret for 43, and the next request sends 44.
		Debug.LogFormat( "Request: {0}\nCode: {1} {2}\nData: {3}\nNetworkCode: {4}\tSecret: {5}", request.url, request.responseCode, request.error, request.downloadHandler.text, networkCode, Code );

		// Reports the connection state after every logged response, including HTTP errors.
		if( onInternetConnection != null )
			onInternetConnection( IsInternetConnection );

		// Catches an abort that slipped past the first check, such as one with a nonzero
		// responseCode; here the log and the connection callback have already run, but the closure
		// still does not.
		if (request.error == "Request aborted")
		{
			yield break;
		}

		// Reads the Date header whether or not the request failed, so error replies also move the
		// server clock.
		Dictionary<string, string> responseHeaders = request.GetResponseHeaders();
		if( responseHeaders.ContainsKey( "Date" ) )
		{
			// DateTime.Parse turns an HTTP date ending in GMT into local time, and ToUniversalTime
			// converts it back to UTC. A Date value that cannot be parsed throws here, which ends
			// the coroutine before the closure, so neither callback runs.
			LastRequestDateTime = DateTime.Parse( responseHeaders[ "Date" ] ).ToUniversalTime();
		}
		// Runs the closure for both success and HTTP errors; fail is decided inside it, not here.
		if( callback != null )
			callback();

	}

	#endregion

	#region Time
	/// <summary>
	/// Reads the dungeon timer and passes the data object as EventTime; GetDailyRewardTime uses the
	/// same body type.
	/// </summary>
	public UnityWebRequest GetDungeonTime( Action<EventTime> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getDungeonTime?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			EventTimeBody timeBody = JsonUtility.FromJson<EventTimeBody>( request.downloadHandler.text );

			if( success != null )
				success( timeBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Asks the server to record the dungeon time, with only the credential fields; the time itself
	/// is set on the server.
	/// </summary>
	public UnityWebRequest SetDungeonTime( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setDungeonTime?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Dungeon
	/// <summary>
	/// Gets the current clan dungeon through the members route; the Response.ClanDungeon spelling
	/// keeps the type distinct from other ClanDungeon names in scope.
	/// </summary>
	public UnityWebRequest GetCurrentClanDungeon( Action<Response.ClanDungeon> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/dungeon/getCurrent?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClanDungeonBody body = JsonUtility.FromJson<ClanDungeonBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// A POST that also returns data: the timer after the reduction is parsed from
	/// ClanDungeonTimeBody and handed to success.
	/// </summary>
	public UnityWebRequest ClanDungeonReduceTime( Action<ClanDungeonTime> success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/dungeon/timeReduce?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClanDungeonTimeBody body = JsonUtility.FromJson<ClanDungeonTimeBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Sends one dungeon attack with its damage and a drop id.
	/// </summary>
	public UnityWebRequest ClanDungeonAttack( float damage, int drop_id, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// Invariant formatting sends the float with a dot, e.g. 250.75 and never 250,75.
		form.AddField( "damage", damage.ToString( CultureInfo.InvariantCulture ) );
		// Sent under the parameter's own name, drop_id.
		form.AddField( "drop_id", drop_id );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/dungeon/attack?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets the leaderboard of one clan dungeon by id; LeaderboardBody and LeaderboardData are
	/// shared with the siege leaderboard.
	/// </summary>
	public UnityWebRequest GetDungeonClanLeaderboard( int clan_dungeon_id, Action<Response.LeaderboardData> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/dungeon/getLeaderboard?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&clan_dungeon_id=" + clan_dungeon_id
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			LeaderboardBody leaderboardBody = JsonUtility.FromJson<LeaderboardBody>( request.downloadHandler.text );

			if( success != null )
				success( leaderboardBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets the caller's dungeon outcome and passes on only data.result, typed as
	/// ClanDungeonReward.
	/// </summary>
	public UnityWebRequest GetDungeonClanResult( Action<ClanDungeonReward> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/dungeon/getResult?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClanDungeonResultBody body = JsonUtility.FromJson<ClanDungeonResultBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data.result );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Reports a dungeon reward as collected, naming the dungeon by clan_dungeon_id.
	/// </summary>
	public UnityWebRequest ClanDungeonGotReward( int clan_dungeon_id, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "clan_dungeon_id", clan_dungeon_id );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/dungeon/gotReward?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Events

	/// <summary>
	/// Lists events with the status filter fixed to 1 in the query; callers cannot ask for any
	/// other status.
	/// </summary>
	public UnityWebRequest GetEvents( Action<Response.Event[]> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "events/get?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&status=" + 1
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			EventsBody eventsBody = JsonUtility.FromJson<EventsBody>( request.downloadHandler.text );

			if( success != null )
				success( eventsBody.data.events );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets the single current event; the response's data is a Response.Event, not an array.
	/// </summary>
	public UnityWebRequest GetCurrentEvent( Action<Response.Event> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "events/getCurrent?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			EventBody eventsBody = JsonUtility.FromJson<EventBody>( request.downloadHandler.text );

			if( success != null )
				success( eventsBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Joins the event with eventId.
	/// </summary>
	public UnityWebRequest JoinEvent( int eventId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "event_id", eventId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "events/join?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Submits a whole-number score for an event.
	/// </summary>
	public UnityWebRequest SetScoreEvent( int score, int eventId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "event_id", eventId );
		form.AddField( "score", score );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "events/setScore?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets one league's rankings of an event; the league argument goes out as league_id, and
	/// success receives data.members.
	/// </summary>
	public UnityWebRequest GetEventRanks( int eventId, int league, Action<Member[]> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "events/getRanks?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&event_id=" + eventId
			+ "&league_id=" + league
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			RanksBody ranksBody = JsonUtility.FromJson<RanksBody>( request.downloadHandler.text );

			if( success != null )
				success( ranksBody.data.members );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Despite its name it calls events/getRewards and passes on data.rewards, the rewards waiting
	/// for the caller.
	/// </summary>
	public UnityWebRequest GetEventResults( Action<Reward[]> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "events/getRewards?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			RewardsBody rewards = JsonUtility.FromJson<RewardsBody>( request.downloadHandler.text );

			if( success != null )
				success( rewards.data.rewards );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Reports an event reward as collected, naming the event by id.
	/// </summary>
	public UnityWebRequest GotEventReward( int eventId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "event_id", eventId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "events/gotReward?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Fetches an event's reward table with a POST rather than a GET and passes on the data object
	/// as EventRewards.
	/// </summary>
	public UnityWebRequest GetEventRewards( int eventId, Action<EventRewards> success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "event_id", eventId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "events/getEventRewards?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			EventRewardsBody body = JsonUtility.FromJson<EventRewardsBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Gifts
	/// <summary>
	/// Lists the caller's gifts and passes on data.gifts.
	/// </summary>
	public UnityWebRequest GetGifts( Action<Response.Gift[]> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "gifts/get?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString() );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			GiftsBody gifts = JsonUtility.FromJson<GiftsBody>( request.downloadHandler.text );

			if( success != null )
				success( gifts.data.gifts );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Uses one gift by id; any change it causes must be fetched again.
	/// </summary>
	public UnityWebRequest UseGift( int giftId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "gift_id", giftId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "gifts/use?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Polls chat messages newer than lastMessageId, with the premium-update flag sent as 1 or 0;
	/// success gets the whole data object.
	/// </summary>
	public UnityWebRequest MessagesGetList( int lastMessageId, Action<MessagesData> success, Action<int, string> fail, bool isPremiumNeedUpdate = false )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "messages/getList?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&last_message_id=" + lastMessageId
			+ "&is_premium_need_update=" + ( isPremiumNeedUpdate ? 1 : 0 ) );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}
			MessagesBody body = JsonUtility.FromJson<MessagesBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Sends a chat message of a given type; toUserId is always included, even for chat types that
	/// may not need a recipient.
	/// </summary>
	public UnityWebRequest MessagesSend( E_ChatType chatType, int toUserId, string text, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// The enum goes out as its underlying integer, so reordering E_ChatType's members would
		// change what the server receives.
		form.AddField( "type", ( int )chatType );
		form.AddField( "to_user_id", toUserId );
		form.AddField( "text", text );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "messages/send?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	#endregion

	#region Store
	/// <summary>
	/// Reports a store purchase with its store type, transaction and product ids, price as an int,
	/// and the receipt.
	/// </summary>
	public UnityWebRequest SetTransaction( E_StoreType storeType, string transactionId, string productId, int price, string receipt, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "store_type", ( int )storeType );
		form.AddField( "transaction_id", transactionId );
		form.AddField( "product_id", productId );
		form.AddField( "price", price );
		// The receipt is sent under the field name "recipe".
		form.AddField( "recipe", receipt );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "transactions/set?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Version
	/// <summary>
	/// Needs no session or secret, so it works before login and leaves networkCode unchanged.
	/// </summary>
	public UnityWebRequest GetAppVersion( Action<Response.Version> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "services/getAppVersion?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			VersionBody version = JsonUtility.FromJson<VersionBody>( request.downloadHandler.text );

			if( success != null )
				success( version.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Gets the server time without session fields and turns data.time into a DateTime; a string
	/// that does not fit the exact pattern goes to fail with code 1.
	/// </summary>
	public UnityWebRequest GetTime( Action<DateTime> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "services/getTime?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			TimeBody timeBody = JsonUtility.FromJson<TimeBody>( request.downloadHandler.text );

			DateTime time;
			// A null provider means the current culture, whose time separator is what each ':'
			// must match. The string must be exactly yyyy-MM-ddTHH:mm:ss; fractional seconds or a
			// zone suffix fail. DateTimeStyles.None leaves the result's Kind as Unspecified.
			if( !DateTime.TryParseExact( timeBody.data.time, "yyyy-MM-ddTHH:mm:ss", null, DateTimeStyles.None, out time ) )
			{
				// Code 1 is this class's marker for a reply that arrived but held bad data, as
				// opposed to an HTTP status.
				if( fail != null )
					fail( 1, "Error received data:" + timeBody.data.time + ";" );

				return;
			}

			if( success != null )
				success( time );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	#endregion

	#region News
	/// <summary>
	/// Gets the news text with no session fields and passes on the single string data.news.
	/// </summary>
	public UnityWebRequest GetNews( Action<String> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "services/getNews?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			NewsBody news = JsonUtility.FromJson<NewsBody>( request.downloadHandler.text );

			if( success != null )
				success( news.data.news );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region BundleSize
	/// <summary>
	/// Gets the bundle sizes with no session fields and passes on data.size, typed as BundleSizes.
	/// </summary>
	public UnityWebRequest GetBundleSize( Action<BundleSizes> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "services/getBundleSize?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			BundleSizeBody body = JsonUtility.FromJson<BundleSizeBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data.size );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region ClansBuildings
	/// <summary>
	/// Lists the clan buildings and passes on the data.buildings array.
	/// </summary>
	public UnityWebRequest ClansBuildingsGetList( Action<Response.Building[]> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/buildings/getList?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClansBuildingsListBody buildingsBody = JsonUtility.FromJson<ClansBuildingsListBody>( request.downloadHandler.text );

			if( success != null )
				success( buildingsBody.data.buildings );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets one clan building by id and passes on the whole data object as ClansBuildingsData.
	/// </summary>
	public UnityWebRequest ClansBuildingsGet( int buildingId, Action<ClansBuildingsData> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/buildings/get?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&building_id=" + buildingId
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ClansBuildingsBody buildingsBody = JsonUtility.FromJson<ClansBuildingsBody>( request.downloadHandler.text );

			if( success != null )
				success( buildingsBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Siege

	/// <summary>
	/// Owner-side entry of the clan into a siege at a chosen building.
	/// </summary>
	public UnityWebRequest ClansOwnerSiegeJoin( int siegeId, int buildingId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "siege_id", siegeId );
		form.AddField( "building_id", buildingId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/owner/siege/join?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets the siege the caller's clan is in and passes on data.siege, which is null if the JSON
	/// lacks that field.
	/// </summary>
	public UnityWebRequest ClansMembersSiegeGetCurrent( Action<Response.Siege> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/siege/getCurrent?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			SiegeBody siegeBody = JsonUtility.FromJson<SiegeBody>( request.downloadHandler.text );

			if( success != null )
				success( siegeBody.data.siege );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets the damage leaderboard of one building in one siege, in the same LeaderboardData shape
	/// as the dungeon leaderboard.
	/// </summary>
	public UnityWebRequest ClansMembersSiegeGetLeaderboard( int siegeId, int buildingId, Action<Response.LeaderboardData> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/siege/getLeaderboard?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&siege_id=" + siegeId
			+ "&building_id=" + buildingId
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			LeaderboardBody leaderboardBody = JsonUtility.FromJson<LeaderboardBody>( request.downloadHandler.text );

			if( success != null )
				success( leaderboardBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Same query as ClansMembersSiegeGetLeaderboard but a different route and result type,
	/// Response.BuildingLeaderboard.
	/// </summary>
	public UnityWebRequest ClansMembersSiegeGetBuildingLeaderboard( int siegeId, int buildingId, Action<Response.BuildingLeaderboard> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/siege/getBuildingLeaderboard?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&siege_id=" + siegeId
			+ "&building_id=" + buildingId
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			BuildingLeaderboardBody leaderboardBody = JsonUtility.FromJson<BuildingLeaderboardBody>( request.downloadHandler.text );

			if( success != null )
				success( leaderboardBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Sends siege damage as a double, unlike AllianceAttack's float, so large values keep more
	/// precision.
	/// </summary>
	public UnityWebRequest ClansMembersSiegeAttack( int siegeId, double damage, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "siege_id", siegeId );
		// Invariant formatting keeps the decimal dot; a double prints in the shortest form that
		// round-trips, so 1e20 can go out in exponent notation, as "1E+20".
		form.AddField( "damage", damage.ToString( CultureInfo.InvariantCulture ) );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/siege/attack?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets the caller's siege outcome and passes on the whole data object as SiegeResultData.
	/// </summary>
	public UnityWebRequest ClansMembersSiegeGetResult( Action<SiegeResultData> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/siege/getResult?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			SiegeResultBody body = JsonUtility.FromJson<SiegeResultBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Reports a siege reward as collected, naming the siege by siege_id.
	/// </summary>
	public UnityWebRequest ClansMembersSiegeGotReward( int siege_id, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "siege_id", siege_id );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "clans/members/siege/gotReward?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	#endregion

	#region Login
	/// <summary>
	/// Gets a VK access token through the VK plugin instead of the HTTP API: it clears any stored
	/// token, then either starts an interactive login or, if a token is still there, returns it at
	/// once.
	/// </summary>
	public void LoginVk( Action<string> success, Action<int, string> fail )
	{
		Debug.Log( "LoginVk" );
		// Resets the stored token first, so the check below decides whether a fresh login is
		// needed.
		com.playGenesis.VkUnityPlugin.VKToken.ResetToken();
		// With no token, success arrives later through the LoggedIn handler; otherwise it is
		// called synchronously in the else branch.
		if( string.IsNullOrEmpty( com.playGenesis.VkUnityPlugin.VkApi.CurrentToken.access_token ) )
		{
			// Clears handlers on the shared plugin instance before attaching new ones, so handlers
			// from an earlier LoginVk call are not left attached next to these.
			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.ClearEvents();
			// LoggedIn calls success only when a token is really present; an empty token after
			// login produces neither success nor fail.
			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.LoggedIn += () =>
			{
				if( !string.IsNullOrEmpty( com.playGenesis.VkUnityPlugin.VkApi.CurrentToken.access_token ) )
				{
					Debug.Log( "LoginVk: token received" );
					if( success != null )
						success( com.playGenesis.VkUnityPlugin.VkApi.CurrentToken.access_token );
				}
			};
			// The plugin's error code is a string and goes through int.Parse, which throws if it
			// is not numeric, so fail would not run.
			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.AccessDenied += ( sender, e ) =>
			{
				Debug.Log( e.error_msg );
				if( fail != null )
					fail( int.Parse( e.error_code ), e.error_msg );
			};

			// Login is called only after both handlers are attached, so neither outcome can be
			// missed.
			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Login();
		}
		else
		{
			// The token survived the reset, so success runs before LoginVk returns.
			Debug.Log( "LoginVk: token received" );
			if( success != null )
				success( com.playGenesis.VkUnityPlugin.VkApi.CurrentToken.access_token );
		}
	}
	/// <summary>
	/// Sends a VK apps.sendRequest invite to one user through the plugin, not the game API; the
	/// request name is fixed to friendInvite and the type to invite.
	/// </summary>
	public void InviteFriendVk( long id, string text, Action success, Action<int, string> fail )
	{
		// The id and text are joined into the method string as they are; the callback sends a
		// plugin error to fail and otherwise logs the raw response and calls success.
		com.playGenesis.VkUnityPlugin.VKRequest request = new com.playGenesis.VkUnityPlugin.VKRequest()
		{
			url = "apps.sendRequest?user_id=" + id + "&text=" + text + "&type=invite" + "&name=friendInvite",
			CallBackFunction = ( r ) =>
			{
				// A non-null error object is the only failure test; its string error_code is
				// int.Parsed, as in LoginVk.
				if( r.error != null )
				{
					if( fail != null )
						fail( int.Parse( r.error.error_code ), r.error.error_msg );

					return;
				}
				Debug.Log( "apps.sendRequest: " + r.response );
				if( success != null )
					success();
			}
		};

		// The plugin sends the call and later runs CallBackFunction.
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Call( request );
	}
	/// <summary>
	/// Registers a new anonymous user with an empty form, so no secret is read and networkCode is
	/// unchanged; the reply must hold a non-zero user_id and a session_key.
	/// </summary>
	public UnityWebRequest CreateUser( Action<Response.User> success, Action<int, string> fail )
	{
		// An empty WWWForm still makes this a POST, which is what the create route expects.
		WWWForm form = new WWWForm();

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/create?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}
			UserBody userBody = JsonUtility.FromJson<UserBody>( request.downloadHandler.text );

			// A 2xx reply with missing data, user_id 0 or an empty session_key is still sent to
			// fail, with code 1.
			if( userBody.data == null || userBody.data.user_id == 0 || string.IsNullOrEmpty( userBody.data.session_key ) )
			{
				if( fail != null )
					fail( 1, "Error received data" );

				return;
			}

			if( success != null )
				success( userBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Links a social account to the current user; nickname and email are optional and added only
	/// when non-empty.
	/// </summary>
	public UnityWebRequest AddSocial( E_SocialType socialType, string socialToken, Action success, Action<int, string> fail, string nickname = null, string email = null )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "social_type", ( int )socialType );
		form.AddField( "social_token", socialToken );
		// Null and "" are treated alike, so an empty nickname is left out rather than sent blank.
		if( !string.IsNullOrEmpty( nickname ) )
		{
			form.AddField( "nickname", nickname );
		}
		if( !string.IsNullOrEmpty( email ) )
		{
			form.AddField( "email", email );
		}

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/addSocial?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				// Unlike the other methods, fail gets the response body instead of request.error,
				// so a server-side error message reaches the caller; on a transport failure the
				// body is usually empty.
				if( fail != null )
					fail( ( int )request.responseCode, request.downloadHandler.text );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Looks up an existing user by social type and token with no session fields, so it can run
	/// before a session exists; the returned user is checked the same way as in CreateUser.
	/// </summary>
	public UnityWebRequest GetBySocial( E_SocialType socialType, string socialToken, Action<Response.User> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getBySocial?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&social_type=" + ( int )socialType
			+ "&social_token=" + socialToken
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}
			UserBody userBody = JsonUtility.FromJson<UserBody>( request.downloadHandler.text );

			// The same three checks as CreateUser: a reply without a usable user_id and
			// session_key counts as a failure with code 1.
			if( userBody.data == null || userBody.data.user_id == 0 || string.IsNullOrEmpty( userBody.data.session_key ) )
			{
				if( fail != null )
					fail( 1, "Error received data" );

				return;
			}

			if( success != null )
				success( userBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Refreshes the stored social token for the current user; the fields match AddSocial without
	/// the optional profile values.
	/// </summary>
	public UnityWebRequest SetSocialToken( E_SocialType socialType, string socialToken, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "social_type", ( int )socialType );
		form.AddField( "social_token", socialToken );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setSocialToken?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Reports the player's highest stage as an int.
	/// </summary>
	public UnityWebRequest SetHighStage( int stage, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "stage", stage );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setHighStage?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Reports three integer anti-cheat indicators under the names cheat_obscured, cheat_injection
	/// and cheat_speed.
	/// </summary>
	public UnityWebRequest SetCheatUser( int obscured, int injection, int speed, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "cheat_obscured", obscured);
		form.AddField( "cheat_injection", injection );
		form.AddField( "cheat_speed", speed );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setCheat?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Reads back the server's cheat verdict for the user as the single bool data.is_cheat; a reply
	/// missing the field gives false.
	/// </summary>
	public UnityWebRequest GetCheatUser( Action<bool> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getCheat?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			CheatBody cheatBody = JsonUtility.FromJson<CheatBody>( request.downloadHandler.text );

			if( success != null )
				success( cheatBody.data.is_cheat );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Uploads the whole Progress object as one JSON string inside the form.
	/// </summary>
	public UnityWebRequest SetProgress( Progress progress, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// JsonUtility.ToJson writes only fields Unity can serialize, so a Progress member that
		// Unity cannot serialize is left out of the upload.
		form.AddField( "progress", JsonUtility.ToJson( progress ) );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setProgress?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Convenience overload for the current session.
	/// </summary>
	public UnityWebRequest GetProgress( Action<Progress> success, Action<int, string> fail )
	{
		return GetProgress( User.SessionKey, success, fail );
	}
	/// <summary>
	/// Reads progress for any session key, for example one not yet stored in User; the secret still
	/// comes from this controller's shared counter.
	/// </summary>
	public UnityWebRequest GetProgress( string sessionKey, Action<Progress> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getProgress?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + sessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			ProgressBody progressBody = JsonUtility.FromJson<ProgressBody>( request.downloadHandler.text );

			if( success != null )
				success( progressBody.data.progress );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Lists the user's social friends and passes on data.friends.
	/// </summary>
	public UnityWebRequest GetFriends( Action<Friend[]> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getSocialFriends?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}
			FriendsBody body = JsonUtility.FromJson<FriendsBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data.friends );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Records an invited friend by social id and network.
	/// </summary>
	public UnityWebRequest AddInviteFriend( long friendId, E_SocialType socialType, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// The id is a long, which no AddField int overload can take, so it is sent as text; large
		// social ids stay exact.
		form.AddField( "friend_id", friendId.ToString() );
		form.AddField( "social_type", 	( int )socialType );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/addInviteFriend?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Gets another player's profile by user id and passes on the whole data object as UserInfo.
	/// </summary>
	public UnityWebRequest GetUserInfo( int user_id, Action<UserInfo> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getUserInfo?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			+ "&user_id=" + user_id
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			UserInfoBody body = JsonUtility.FromJson<UserInfoBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Renames the player; validation of the name happens on the server.
	/// </summary>
	public UnityWebRequest SetName( string new_name, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "name", new_name );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setName?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Reads the daily reward timer in the same EventTime shape as GetDungeonTime.
	/// </summary>
	public UnityWebRequest GetDailyRewardTime( Action<EventTime> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getDailyRewardTime?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			EventTimeBody timeBody = JsonUtility.FromJson<EventTimeBody>( request.downloadHandler.text );

			if( success != null )
				success( timeBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Asks the server to mark the daily reward time now; no time value is sent.
	/// </summary>
	public UnityWebRequest SetDailyRewardTime( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setDailyRewardTime?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Turns private messages on or off, sending 1 or 0 as "status" to setPmStatus.
	/// </summary>
	public UnityWebRequest SetPrivateMessagesStatus( bool status, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "status", status ? 1 : 0 );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setPmStatus?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Gets the current user's data and passes it on whole as UserData.
	/// </summary>
	public UnityWebRequest GetUser( Action<UserData> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/get?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			UserDataBody body = JsonUtility.FromJson<UserDataBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Sends the runtime platform name, from the RuntimePlatform enum, as the user's platform info.
	/// </summary>
	public UnityWebRequest SetUserInfo( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// ToString on the enum gives its member name, so the server gets a word such as Android,
		// not a number.
		form.AddField( "platform", Application.platform.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setInfo?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	#region Premium
	/// <summary>
	/// Sets the premium expiry; the credential fields come in a different order here, but "secret"
	/// still comes before "code", so the pair still matches.
	/// </summary>
	public UnityWebRequest UserSetPremiumTime( DateTime premiumExpiredTime, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		// The "s" pattern writes yyyy-MM-ddTHH:mm:ss with no zone, so the DateTime's Kind is lost;
		// the caller must pass the time in the zone the server expects.
		form.AddField( "premium_expired_time", string.Format( "{0:s}", premiumExpiredTime ) );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "session_key", User.SessionKey );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setPremiumTime?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Chat
	/// <summary>
	/// Lifts the user's chat block with only the credential fields.
	/// </summary>
	public UnityWebRequest UserUnblockChat( Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/unblockChat?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Daily quest
	/// <summary>
	/// Gets the user's daily quest list and passes on the data object as DailyQuestList.
	/// </summary>
	public UnityWebRequest UserGetDailyQuests( Action<DailyQuestList> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getDailyQuests?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			DailyQuestListBody body = JsonUtility.FromJson<DailyQuestListBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Swaps one daily quest; the replacement quest comes back as data.daily_quest.
	/// </summary>
	public UnityWebRequest UserChangeDailyQuest( int quest_id, Action<DailyQuest> success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "quest_id", quest_id );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/changeDailyQuest?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			DailyQuestBody body = JsonUtility.FromJson<DailyQuestBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data.daily_quest );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Reports progress on a daily quest; value is a double, and gotReward, false by default, marks
	/// the reward as collected.
	/// </summary>
	public UnityWebRequest UserUpdateDailyQuest( int quest_id, double value, Action success, Action<int, string> fail, bool gotReward = false )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "quest_id", quest_id );
		// Invariant formatting keeps a dot decimal separator for fractional progress values.
		form.AddField( "value", value.ToString( CultureInfo.InvariantCulture ) );
		// The bool goes out as 1 or 0 under the field name gotReward.
		form.AddField( "gotReward", gotReward ? 1 : 0 );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/updateDailyQuest?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Inprove invite

	/// <summary>
	/// Submits an invite code for the current user.
	/// </summary>
	public UnityWebRequest SetInviteCode( string inviteCode, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "invite_code", inviteCode );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/setInviteCode?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Secrets
	/// <summary>
	/// Requests users/getSecret for a given session key with neither secret nor code, so it leaves
	/// networkCode unchanged; success gets the data object as Response.UserCode.
	/// </summary>
	public UnityWebRequest GetCode( string sessionKey, Action<Response.UserCode> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getSecret?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + sessionKey
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			UserCodeBody userCodeBody = JsonUtility.FromJson<UserCodeBody>( request.downloadHandler.text );

			if( success != null )
				success( userCodeBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Currency
	/// <summary>
	/// Changes one currency, chosen by integer type, by a double value sent as invariant-culture
	/// text.
	/// </summary>
	public UnityWebRequest ChangeCurrency( int currencyType, double value, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "currency_type", currencyType );
		// A value of 1234.5 goes out as "1234.5" whatever the device locale.
		form.AddField( "value", value.ToString( CultureInfo.InvariantCulture ) );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/changeCurrency?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Sends time-travel figures for a server check: a float modifier in invariant text plus the
	/// potion count and total fragments as decimal text.
	/// </summary>
	public UnityWebRequest CheckTimeTravel( float fragmentModifier, int usedPotionsAmount, long totalFragments, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		// Invariant culture keeps the modifier's decimal dot, e.g. 1.25 and not 1,25.
		form.AddField( "fragments_modifier", fragmentModifier.ToString( CultureInfo.InvariantCulture ) );
		form.AddField( "potions_amount", usedPotionsAmount.ToString() );
		// A long, so it is sent as text; the int overload of AddField could not take it.
		form.AddField( "total_fragments", totalFragments.ToString() );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/checkTimeTravel?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Sends all currencies as one caller-built string; its format is set by the caller and the
	/// server, and this method passes it on unchanged.
	/// </summary>
	public UnityWebRequest UpdateCurrencies( string currencies, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "currencies", currencies );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/updateCurrencies?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	#endregion

	#region Daily activity reward
	/// <summary>
	/// Gets the daily activity reward state and passes on the data object as DailyActivity.
	/// </summary>
	public UnityWebRequest GetDailyActivity( Action<DailyActivity> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getDailyActivityReward?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			DailyActivityBody body = JsonUtility.FromJson<DailyActivityBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Claims the daily activity reward at rewardIndex.
	/// </summary>
	public UnityWebRequest GotDailyActivityReward( int rewardIndex, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "reward_index", rewardIndex );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/gotDailyActivityReward?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	#region Daily login reward
	/// <summary>
	/// Gets the daily login reward state and passes on the data object as DailyLogin.
	/// </summary>
	public UnityWebRequest GetLoginReward( Action<DailyLogin> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getDailyLoginReward?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			DailyLoginBody body = JsonUtility.FromJson<DailyLoginBody>( request.downloadHandler.text );

			if( success != null )
				success( body.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Claims the daily login reward at rewardIndex.
	/// </summary>
	public UnityWebRequest GotLoginReward( int rewardIndex, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "reward_index", rewardIndex );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/gotDailyLoginReward?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion

	/// <summary>
	/// Reads the user's currency balances and passes on the data object as UserCurrencies.
	/// </summary>
	public UnityWebRequest GetUserCurrencies( Action<UserCurrencies> success, Action<int, string> fail )
	{
		UnityWebRequest request = UnityWebRequest.Get( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/getCurrency?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey
			+ "&session_key=" + User.SessionKey
			+ "&secret=" + Code
			+ "&code=" + networkCode.ToString()
			);

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			UserCurrenciesBody userCurrenciesBody = JsonUtility.FromJson<UserCurrenciesBody>( request.downloadHandler.text );

			if( success != null )
				success( userCurrenciesBody.data );
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	/// <summary>
	/// Sends currencies and scrolls together as two caller-built strings in one changeScrolls
	/// request.
	/// </summary>
	public UnityWebRequest SyncScrolls( string currencies, string scrolls, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "currencies", currencies );
		form.AddField( "scrolls", scrolls );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/changeScrolls?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}

			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}

	/// <summary>
	/// Opens a portal scroll; the argument named scrollId is sent in the "scroll_type" field.
	/// </summary>
	public UnityWebRequest OpenPortalScroll( int scrollId, Action success, Action<int, string> fail )
	{
		WWWForm form = new WWWForm();
		form.AddField( "session_key", User.SessionKey );
		form.AddField( "secret", Code );
		form.AddField( "code", networkCode.ToString() );
		form.AddField( "scroll_type", scrollId );

		UnityWebRequest request = UnityWebRequest.Post( SingletonScriptableObject<GameConfig>.Instance.apiUrl + "users/openPortalScroll?api_key=" + SingletonScriptableObject<GameConfig>.Instance.apiKey, form );

		Action answerCallback = () =>
		{
			if( request.isNetworkError || request.isHttpError )
			{
				if( fail != null )
					fail( ( int )request.responseCode, request.error );

				return;
			}
			if( success != null )
				success();
		};
		StartCoroutine( Request( request, answerCallback ) );

		return request;
	}
	#endregion
}

using Xunit;

// Window's show/hide joined with WindowManager's stack, as the game's windows and callbacks use it.
public class WindowTests
{
	[Fact]
	public void ShowAndHideKeepWindowManagersStack()
	{
		using var s = Session.NewPlayer();
		var wm = WindowManager.Instance;
		wm.HideAllWindows();
		s.Do("wait 0.1");
		Assert.Equal(0, wm.TurnCount());
		var message = wm.GetWindow<MessageWindow>();
		var input = wm.GetWindow<InputWindow>();
		var loading = wm.GetWindow<LoadingWindow>();

		bool shown = false;
		input.Show("", 0);
		input.onEndShowAnimation = () => shown = true;
		message.Show("a");
		loading.Show();
		Assert.Equal(3, wm.TurnCount());
		Assert.False(shown);
		s.Do("wait 0.1");
		Assert.True(shown);
		input.Show("");
		Assert.Same(loading, wm.CurrentWindow());

		// A lower window is hidden at once and leaves the stack on the next frame; the top one leaves at once.
		input.Hide();
		Assert.False(input.IsShow());
		Assert.Null(input.onEndShowAnimation);
		loading.Hide();
		Assert.Same(message, wm.CurrentWindow());
		s.Do("wait 0.1");
		Assert.Equal(1, wm.TurnCount());

		input.Show("");
		loading.Show();
		wm.HideAllWindows();
		Assert.False(message.IsShow() || input.IsShow() || loading.IsShow());
		Assert.Equal(0, wm.TurnCount());
		message.Show("b");
		s.Do("wait 0.1");
		Assert.Same(message, wm.CurrentWindow());
		Assert.Equal(1, wm.TurnCount());
	}

	// LoginWindow's guest button leads to LoadingControlller's nickname prompt; an empty nickname is refused
	// with a message over the prompt, which stays until a valid one is sent.
	[Fact]
	public void GuestButtonOpensTheNicknamePrompt()
	{
		using var s = new Session();
		Assert.True(s.Until(() => Session.Find<MessageWindow>() != null));
		s.Do("call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => Session.Find<LoginWindow>() != null));
		var wm = WindowManager.Instance;
		var login = wm.GetWindow<LoginWindow>();
		var input = wm.GetWindow<InputWindow>();
		var message = wm.GetWindow<MessageWindow>();
		Assert.Same(login, wm.CurrentWindow());

		s.Do("call LoginWindow OnClickGuestButton", "wait 0.5");
		Assert.False(login.IsShow());
		Assert.Null(login.onClickGuestButton);
		Assert.Same(input, wm.CurrentWindow());
		Assert.Equal(1, wm.TurnCount());

		s.Do("call InputWindow OnClickOkButton", "wait 0.5");
		Assert.Same(message, wm.CurrentWindow());
		Assert.True(input.IsShow());
		Assert.Equal("", User.Nickname);
		s.Do("call MessageWindow OnClickOkButton", "wait 0.1");
		Assert.Same(input, wm.CurrentWindow());

		s.Do("call InputField set_text Al", "call InputWindow OnClickOkButton");
		Assert.True(s.Until(() => Session.Find<GameController>() != null));
		Assert.Equal("Al", User.Nickname);
	}
}

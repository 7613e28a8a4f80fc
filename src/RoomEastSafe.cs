/*
 * Runs the safe close-up. Each button pair turns one of four digits up or down. The digits are
 * kept as a four-character string in State["roomEastSafeCode"] and shown as frames of
 * AnimatedSprite2D nodes. The handle compares that string with State["roomEastCorrectSafeCode"].
 * On a match it stores the open flag and plays the opening sequence; otherwise it plays a rattle.
 * On load, the open and crystal-taken flags pick which sprites and areas stay visible, and the
 * digit sprites are synced to the stored code.
 */
using System.Text;
using static AudioEngine;
using Godot;

public partial class RoomEastSafe : RoomBase
{
	private AnimationPlayer _handlePlayer;
	private AnimationPlayer _crystalPlayer;

	public override void _Ready()
	{
		_handlePlayer = GetNode<AnimationPlayer>("HandleAnimationPlayer");
		_crystalPlayer = GetNode<AnimationPlayer>("CrystalAnimationPlayer");
		_crystalPlayer.Play("crystalHover");
		ConnectRoomChange("Areas/MoveDown", "RoomEast");
	}

	protected override void SetDefaults()
	{
	}

	protected override void InitState()
	{
		OnEmptyUse("Areas/Buttons/IncDigit1", () => incSafeDigit(1));
		OnEmptyUse("Areas/Buttons/IncDigit2", () => incSafeDigit(2));
		OnEmptyUse("Areas/Buttons/IncDigit3", () => incSafeDigit(3));
		OnEmptyUse("Areas/Buttons/IncDigit4", () => incSafeDigit(4));

		OnEmptyUse("Areas/Buttons/DecDigit1", () => decSafeDigit(1));
		OnEmptyUse("Areas/Buttons/DecDigit2", () => decSafeDigit(2));
		OnEmptyUse("Areas/Buttons/DecDigit3", () => decSafeDigit(3));
		OnEmptyUse("Areas/Buttons/DecDigit4", () => decSafeDigit(4));

		OnEmptyUse("Areas/Handle", () =>
		{
			// This is a plain string comparison, so every character must match in order.
			if (State["roomEastSafeCode"] == State["roomEastCorrectSafeCode"])
			{
				// The flag is written before the sequence starts, so the safe counts as open even
				// before the door sprite changes.
				State["roomEastSafeOpen"] = "true";
				openSafe();
			}
			else
			{
				_handlePlayer.Play("wrongCode");
				AudioEngine.PlaySound(Sound.SafeLatched);
			}
		});

		OnEmptyUse("Areas/Crystal", () =>
		{
			Inventory.AddItem(Item.Id.Crystal);
			State["roomEastSafeCrystalTaken"] = "true";
			Hide("Areas/Crystal");
			Hide("Sprites/Crystal");
		});

		if (State["roomEastBannerBarTaken"] == "true")
		{
			Hide("Sprites/BannerBar");
		}

		// Three possible start states
		// - Safe open with crystal still available
		// - Safe closed with crystal taken
		// - Safe closed with crystal available
		if (State["roomEastSafeOpen"] == "true")
		{
			Hide("Areas/Buttons");
			Hide("Areas/Handle");
			Hide("Sprites/DoorClosed");
			Hide("Sprites/Handle");
			Hide("Sprites/Digits");
		}
		else
		{
			Hide("Areas/Crystal");
			Hide("Sprites/DoorOpen");
		}

		// This also covers an open safe whose crystal was taken, hiding the crystal that the open
		// branch left visible.
		if (State["roomEastSafeCrystalTaken"] == "true")
		{
			Hide("Areas/Crystal");
			Hide("Sprites/Crystal");
		}

		// The digit sprites are synced even when the safe is open and they are hidden.
		setSafeDigit(1);
		setSafeDigit(2);
		setSafeDigit(3);
		setSafeDigit(4);
	}

	private void setSafeDigit(int digit)
	{
		// Subtracting '0' turns the digit character into its frame number, e.g. code "4071" with
		// digit 3 reads '7' and shows frame 7. The code needs at least four digit characters.
		int number = State["roomEastSafeCode"][digit - 1] - '0';
		GetNode<AnimatedSprite2D>($"Sprites/Digits/Digit{digit}").SetFrame(number);
	}

	private void incSafeDigit(int digit)
	{
		var sb = new StringBuilder(State["roomEastSafeCode"], 4);
		int number = sb[digit - 1] - '0';
		// The digit wraps upward: 9 becomes (9+1)%10 = 0.
		number = (number + 1) % 10;
		GetNode<AnimatedSprite2D>($"Sprites/Digits/Digit{digit}").SetFrame(number);
		AudioEngine.PlaySound(Sound.Beep);
		sb[digit - 1] = (char)(number + '0');
		State["roomEastSafeCode"] = sb.ToString();
	}

	private void decSafeDigit(int digit)
	{
		var sb = new StringBuilder(State["roomEastSafeCode"], 4);
		int number = sb[digit - 1] - '0';
		// Adding 9 instead of subtracting 1 avoids a negative result: 0 becomes (0+9)%10 = 9, and
		// 5 becomes 4.
		number = (number + 9) % 10;
		GetNode<AnimatedSprite2D>($"Sprites/Digits/Digit{digit}").SetFrame(number);
		AudioEngine.PlaySound(Sound.Beep);
		sb[digit - 1] = (char)(number + '0');
		State["roomEastSafeCode"] = sb.ToString();
	}

	private async void openSafe()
	{
		// The input areas are hidden first, so no clicks arrive while the handle turns and the
		// door opens.
		Hide("Areas/Buttons");
		Hide("Areas/Handle");
		_handlePlayer.Play("rotateHandle");
		AudioEngine.PlaySound(Sound.SafeUnlatch);
		await ToSignal(_handlePlayer, AnimationPlayer.SignalName.AnimationFinished);
		AudioEngine.PlaySound(Sound.SafeOpen);
		await Sleep(0.5);
		Hide("Sprites/DoorClosed");
		Hide("Sprites/Handle");
		Hide("Sprites/Digits");
		Show("Areas/Crystal");
		Show("Sprites/DoorOpen");
	}
}

using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Collections;

namespace FlyingBalloon {
	public partial class PlayWindowHotAirBalloon : System.Windows.Window {

		public const int SND_FILENAME = 0x00020000;

		public const int SND_ASYNC = 0x00001;

		private const int WH_KEYBOARD_LL = 13;

		private const int WM_KEYDOWN = 0x0100;

		public delegate int HookProc(int nCode, int wParam, IntPtr lParam);
		private static int hKeyboardHook = 0;
		private HookProc KeyboardHookProcedure;


		[DllImport("user32.dll")]
		public static extern int SetWindowsHookEx(int idHook, HookProc lpfn,
		   IntPtr hInstance, int threadId);

		[DllImport("user32.dll")]
		public static extern bool UnhookWindowsHookEx(int idHook);

		[DllImport("user32.dll")]
		public static extern int CallNextHookEx(int idHook, int nCode,
		   int wParam, IntPtr lParam);

		[DllImport("Kernel32.dll")]
		public static extern int GetModuleHandle(string value);

		[DllImport("winmm.dll")]
		public static extern bool PlaySound(string pszSound, int hmod, int fdwSound);

		Button button_Close = null;

		Button button_StartPlane01 = null;

		Random _fixRand = null;

		private bool isCloudStart;

		int FlyingBalloon01_Index;

		ArrayList FlyingBalloon01_ImageList;

		ArrayList FlyingBalloon01_StoryboardList;

		static int FlyingBalloon01_staticIndex;

		public PlayWindowHotAirBalloon() {
			InitializeComponent();

			_fixRand = new Random();
			FlyingBalloon01_Index = 0;
			FlyingBalloon01_ImageList = new ArrayList();
			FlyingBalloon01_StoryboardList = new ArrayList();

			HookStart();
		}

		public void HookStart() {
			if (hKeyboardHook == 0) {
				KeyboardHookProcedure = new HookProc(KeyboardHookProc);
				using (Process curProcess = Process.GetCurrentProcess())
				using (ProcessModule curModule = curProcess.MainModule) {
					hKeyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, KeyboardHookProcedure, (IntPtr)GetModuleHandle(curModule.ModuleName), 0);
				}

				if (hKeyboardHook == 0) {
					HookStop();
					throw new Exception("SetWindowsHookEx failed.");
				}
			}
		}

		public void HookStop() {
			bool retKeyboard = true;

			if (hKeyboardHook != 0) {
				retKeyboard = UnhookWindowsHookEx(hKeyboardHook);
				hKeyboardHook = 0;
			}

			if (retKeyboard == false)
				throw new Exception("UnhookWindowsHookEx failed.");
		}

		private int KeyboardHookProc(int nCode, int wParam, IntPtr lParam) {
			if (wParam == WM_KEYDOWN)
				StartHotAirBalloon01();

			return 1;
		}

		void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			HookStop();
		}

		void Window_Loaded(object sender, RoutedEventArgs e) {
			// 창 종료 버튼을 캔버스에 띄우자.
			double height = ActualHeight;
			button_Close = new Button();

			// 버튼의 이름을 Name에 적어준다.
			button_Close.Name = "CloseButton";
			// 이건 실제 XAML에 Button의 정보를 추가해주는 역할을 한다.
			RegisterName(button_Close.Name, button_Close);
			// Canvas.Children에 button_Close를 추가해준다.
			reflectedCanvas1.Children.Add(button_Close);

			// XAML의 button_Close_Image와 연결된 Image를 넣어주면 되는데
			// 버튼에 툴팁을 달아주고 싶다면 Button태그에 작성하지 않고 ToolTip을 달아줘야 한다!!
			button_Close.ToolTip = "Return To The Main Window";
			Image buttonImage = new Image();
			buttonImage.Source = new BitmapImage(new Uri("/Background/Back.png", UriKind.Relative));
			buttonImage.Name = "button_Close_Image";
			buttonImage.Width = 55;

			// Image에도 이름을 지정해준다.
			RegisterName(buttonImage.Name, buttonImage);

			button_Close.Content = buttonImage;

			// Button의 넓이와 높이를 정해주고, 버튼이 표시될 곳을 지정해준다.
			button_Close.Width = 60;
			button_Close.Height = 60;
			button_Close.Margin = new Thickness(0, height - 100, 0, 0);

			button_Close.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnbuttonCloseClick));

			// 이쪽은 열기버튼 설명임.
			button_StartPlane01 = new Button();
			button_StartPlane01.Name = "Plane01Button";
			RegisterName(button_StartPlane01.Name, button_StartPlane01);
			reflectedCanvas1.Children.Add(button_StartPlane01);

			button_StartPlane01.Width = 60;
			button_StartPlane01.Height = 60;
			button_StartPlane01.Margin = new Thickness(0, height - 160, 0, 0);
			button_StartPlane01.AddHandler(Button.ClickEvent, new RoutedEventHandler(Onbutton_StartPlane01Click));
			button_StartPlane01.ToolTip = "A Hot-air Balloon";

			// Images Setting
			Image buttonImage02 = new Image();
			buttonImage02.Source = new BitmapImage(new Uri("/Resoure_HotAirBalloon01/001.png", UriKind.Relative));
			buttonImage02.Name = "button_StartPlane01_Image";
			buttonImage02.Width = 55;
			RegisterName(buttonImage02.Name, buttonImage02);
			button_StartPlane01.Content = buttonImage02;

			// Cloud
			StartCloud();
		}

		void OnbuttonCloseClick(object sender, RoutedEventArgs e) {
			Close();
		}

		void Onbutton_StartPlane01Click(object sender, RoutedEventArgs e) {
			StartHotAirBalloon01();
		}

		void StartHotAirBalloon01() {
			double width = ActualWidth;
			double height = ActualHeight;

			int numImage01 = 15;

			int newWidth = 400;
			int newHeight = 400;

			FlyingBalloon01_Index = FlyingBalloon01_ImageList.Count;
			if (FlyingBalloon01_Index >= numImage01)
				return;

			string resIndex = "";
			string imagename = "";

			bool checkImage;
			do {
				checkImage = false;

				int randint = (_fixRand.Next() % numImage01) + 1;
				resIndex = string.Format("{0:D3}", randint);
				imagename = "HotAirBalloon01_" + resIndex;
				for (int i = 0; i < FlyingBalloon01_ImageList.Count; i++) {
					if (imagename == ((Image)FlyingBalloon01_ImageList[i]).Name) {
						checkImage = true;
						break;
					}
				}
			} while (checkImage);

			// 이미지 생성.
			FlyingBalloon01_ImageList.Add(new Image());
			string resourcenamet = string.Format("/Resoure_HotAirBalloon01/{0}.png", resIndex);
			((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]).Source = new BitmapImage(new Uri(resourcenamet, UriKind.Relative));
			((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]).Height = newHeight;
			((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]).Width = newWidth;

			((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]).Name = imagename;

			PlayWindowHotAirBalloon.FlyingBalloon01_staticIndex++;

			RegisterName(((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]).Name, (Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]);
			reflectedCanvas1.Children.Add((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]);

			// Animation Duration
			Duration _animationDuration = new Duration(TimeSpan.FromSeconds((_fixRand.Next() % 60) + 60));

			// Animation Top
			DoubleAnimation animationTop = new DoubleAnimation();
			animationTop.From = _fixRand.Next() % (this.ActualHeight - newHeight - 200);
			animationTop.To = animationTop.From + (_fixRand.Next() % (1.5 * newHeight)) - newHeight;
			animationTop.Duration = _animationDuration;
			animationTop.AccelerationRatio = _fixRand.NextDouble();

			// Animation Left
			DoubleAnimation animationLeft = new DoubleAnimation();
			animationLeft.From = -200;
			animationLeft.To = width;
			animationLeft.Duration = _animationDuration;

			// Animation Size
			DoubleAnimation animationWidth = new DoubleAnimation();
			animationWidth.From = newWidth + (_fixRand.Next() % 400) - 200;
			animationWidth.To = animationWidth.From + (_fixRand.Next() % 200) - 100;
			animationWidth.Duration = _animationDuration;

			FlyingBalloon01_StoryboardList.Add(new Storyboard());

			// 만들때마다 IList에 다시 넣어줘야 한다.
			// Add Animation Top
			((Storyboard)FlyingBalloon01_StoryboardList[FlyingBalloon01_Index]).Children.Add(animationTop);
			Storyboard.SetTargetName(animationTop, ((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]).Name);
			Storyboard.SetTargetProperty(animationTop, new PropertyPath("(Canvas.Top)"));

			// Add Animation Left
			((Storyboard)FlyingBalloon01_StoryboardList[FlyingBalloon01_Index]).Children.Add(animationLeft);
			Storyboard.SetTargetName(animationLeft, ((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]).Name);
			Storyboard.SetTargetProperty(animationLeft, new PropertyPath("(Canvas.Left)"));

			// Add Animation Size
			((Storyboard)FlyingBalloon01_StoryboardList[FlyingBalloon01_Index]).Children.Add(animationWidth);
			Storyboard.SetTargetName(animationWidth, ((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]).Name);
			Storyboard.SetTargetProperty(animationWidth, new PropertyPath(Image.WidthProperty));

			// Storyboard Completed
			((Storyboard)FlyingBalloon01_StoryboardList[FlyingBalloon01_Index]).Completed += new EventHandler(FlyingBalloon01_StoryboardCompleted);
			((Image)FlyingBalloon01_ImageList[FlyingBalloon01_Index]).MouseDown += new MouseButtonEventHandler(FlyingBalloon01_MouseDown);
			((Storyboard)FlyingBalloon01_StoryboardList[FlyingBalloon01_Index]).Begin(this, true);

			// 열기애니메이션을 발동시키면 비행선야 하늘로 날아가는 소리가 들려 ㅎ.ㅎ
			PlaySound("Resoure_wav\\Start_Sound.wav", 0, SND_FILENAME + SND_ASYNC);
		}

		void FlyingBalloon01_StoryboardCompleted(object sender, EventArgs e) {
			int sbCapacity = FlyingBalloon01_ImageList.Count;
			for (int i = 0; i < sbCapacity; i++) {
				double? currentController = ((Storyboard)FlyingBalloon01_StoryboardList[i]).GetCurrentProgress(this);
				if (currentController == null) {
					Console.WriteLine(((Image)FlyingBalloon01_ImageList[i]).Name + "null xxx");
				}
				else if (((double)currentController) == 1 && currentController != null) {
					reflectedCanvas1.Children.Remove((Image)FlyingBalloon01_ImageList[i]);
					this.UnregisterName(((Image)FlyingBalloon01_ImageList[i]).Name);
					((Storyboard)FlyingBalloon01_StoryboardList[i]).Stop(this);

					FlyingBalloon01_StoryboardList.RemoveAt(i);
					FlyingBalloon01_ImageList.RemoveAt(i);
					break;
				}
			}
		}

		// 스토리보드를 멈추는 기능이 있어야 한다. 마우스를 눌렀을 때
		void FlyingBalloon01_MouseDown(object sender, MouseButtonEventArgs e) {
			if ("System.Windows.Controls.Image" == sender.ToString()) {
				int sbCapacity = FlyingBalloon01_ImageList.Count;
				for (int i = 0; i < sbCapacity; i++) {
					if (((Image)sender).Name == ((Image)FlyingBalloon01_ImageList[i]).Name) {
						if (((Storyboard)FlyingBalloon01_StoryboardList[i]).GetIsPaused(this)) {
							((Storyboard)FlyingBalloon01_StoryboardList[i]).Resume(this);
							PlaySound("Resoure_wav\\Restart_Sound.wav", 0, SND_FILENAME + SND_ASYNC);
						}
						else {
							((Storyboard)FlyingBalloon01_StoryboardList[i]).Pause(this);
							PlaySound("Resoure_wav\\Stop_Sound.wav", 0, SND_FILENAME + SND_ASYNC);
						}
						break;
					}
				}
			}
		}

		// Add an image feature to the cloud
		void StartCloud() {
			if (isCloudStart)
				return;

			isCloudStart = true;

			int maxCapacity = 10;
			double minheight = 50;
			double maxheight = 300;
			double minWidth = 270;
			for (int i = 0; i < maxCapacity; i++) {
				Image littleCloudImage = new Image();

				string strResource = string.Format("/Resoure_HotAirBalloon01/L{0:D3}.png", i + 1);
				littleCloudImage.Source = new BitmapImage(new Uri(strResource, UriKind.Relative));

				littleCloudImage.Height = (_fixRand.Next() % 50) + 50;

				string strName = "LittleHotAirBalloon" + i;
				littleCloudImage.Name = strName;
				RegisterName(strName, littleCloudImage);

				reflectedCanvas1.Children.Add(littleCloudImage);

				Duration animationDuration = new Duration(TimeSpan.FromSeconds((_fixRand.Next() % 100) + 100));

				// 처음 시작위치는 Top, Left (위에서 부터 몇 픽셀만큼 떨어진 곳부터 시작되는지, 왼쪽에서부터. 멀리 떨어질수록 값이 커진다)
				Canvas.SetTop(littleCloudImage, minheight + (_fixRand.Next() % (maxheight - minheight)));

				DoubleAnimation animationLeft = new DoubleAnimation();
				animationLeft.From = -300 - minWidth;
				animationLeft.To = this.ActualWidth;
				animationLeft.Duration = animationDuration;
				animationLeft.RepeatBehavior = RepeatBehavior.Forever;
				animationLeft.AutoReverse = false;

				Storyboard sbCloudMove = new Storyboard();
				sbCloudMove.Children.Add(animationLeft);

				Storyboard.SetTargetName(animationLeft, littleCloudImage.Name);

				// Will Appliy To Image Left Change
				Storyboard.SetTargetProperty(animationLeft, new PropertyPath("(Canvas.Left)"));

				// 모든 설정이 끝나면 begin()을 사용해 움직이도록 해준다.
				sbCloudMove.Begin(this, true);

				// 구름이 0~1000초 사이의 임의 위치에서 시작하도록 현재 프레임 위치를 지정한다.
				sbCloudMove.Seek(this, new TimeSpan(0, 0, _fixRand.Next() % 1000), TimeSeekOrigin.BeginTime);
			}
		}
	}
}

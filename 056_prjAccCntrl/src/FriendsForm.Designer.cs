using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using CheckMulti;
using Microsoft.VisualBasic.CompilerServices;

[DesignerGenerated]
internal sealed class FriendsForm : Form
{
	internal sealed class KickFriendTask
	{
		public string friendName;

		internal int Kick()
		{
			return license.License.kickActiveFriend(friendName, null);
		}
	}

	private IContainer components;

	private ListView _FriendsListView;

	private ImageList _FriendsImageList;

	private Button _CloseButton;

	private Button _KickButton;

	private Label _InfoLabel;

	private List<Autodesk.Revit.UI.RibbonPanel> ribbonPanels;

	private Autodesk.Revit.UI.UIApplication uiApplication;

	internal ListView FriendsListView
	{
		get
		{
			return _FriendsListView;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_FriendsListView = value;
		}
	}

	internal ImageList FriendsImageList
	{
		get
		{
			return _FriendsImageList;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_FriendsImageList = value;
		}
	}

	internal Button CloseButton
	{
		get
		{
			return _CloseButton;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler eventHandler = CloseButton_Click;
			Button button = _CloseButton;
			if (button != null)
			{
				button.Click -= eventHandler;
			}
			_CloseButton = value;
			button = _CloseButton;
			if (button != null)
			{
				button.Click += eventHandler;
			}
		}
	}

	internal Button KickButton
	{
		get
		{
			return _KickButton;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler eventHandler = KickButton_Click;
			Button button = _KickButton;
			if (button != null)
			{
				button.Click -= eventHandler;
			}
			_KickButton = value;
			button = _KickButton;
			if (button != null)
			{
				button.Click += eventHandler;
			}
		}
	}

	internal Label InfoLabel
	{
		get
		{
			return _InfoLabel;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_InfoLabel = value;
		}
	}

	public FriendsForm(List<Autodesk.Revit.UI.RibbonPanel> panels, Autodesk.Revit.UI.UIApplication application)
	{
		Load += FriendsForm_Load;
		Closed += FriendsForm_Closed;
		InitializeComponent();
		ribbonPanels = panels;
		uiApplication = application;
	}

	[DebuggerNonUserCode]
	protected override void Dispose(bool disposing)
	{
		try
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
		}
		finally
		{
			base.Dispose(disposing);
		}
	}

	[DebuggerStepThrough]
	private void InitializeComponent()
	{
		components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(FriendsForm));
		FriendsListView = new ListView();
		FriendsImageList = new ImageList(components);
		CloseButton = new Button();
		KickButton = new Button();
		InfoLabel = new Label();
		SuspendLayout();
		FriendsListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		FriendsListView.HideSelection = false;
		FriendsListView.Location = new Point(12, 135);
		FriendsListView.Name = StringCache.GetString(758051613);
		FriendsListView.Size = new Size(321, 236);
		FriendsListView.SmallImageList = FriendsImageList;
		FriendsListView.StateImageList = FriendsImageList;
		FriendsListView.TabIndex = 0;
		FriendsListView.UseCompatibleStateImageBehavior = false;
		FriendsListView.View = View.List;
		FriendsImageList.ImageStream = (ImageListStreamer)resources.GetObject(StringCache.GetString(758051620));
		FriendsImageList.TransparentColor = Color.Transparent;
		FriendsImageList.Images.SetKeyName(0, StringCache.GetString(758051779));
		CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		CloseButton.Font = new Font(StringCache.GetString(758051793), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
		CloseButton.Location = new Point(235, 379);
		CloseButton.Name = StringCache.GetString(758051818);
		CloseButton.Size = new Size(98, 24);
		CloseButton.TabIndex = 25;
		CloseButton.Text = StringCache.GetString(758051835);
		CloseButton.UseVisualStyleBackColor = true;
		KickButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		KickButton.Font = new Font(StringCache.GetString(758051793), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
		KickButton.Location = new Point(12, 379);
		KickButton.Name = StringCache.GetString(758051719);
		KickButton.Size = new Size(98, 24);
		KickButton.TabIndex = 26;
		KickButton.Text = StringCache.GetString(758051734);
		KickButton.UseVisualStyleBackColor = true;
		InfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		InfoLabel.Location = new Point(12, 9);
		InfoLabel.Name = StringCache.GetString(758051750);
		InfoLabel.Size = new Size(321, 123);
		InfoLabel.TabIndex = 27;
		InfoLabel.Text = resources.GetString(StringCache.GetString(758051766));
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(345, 411);
		Controls.Add(InfoLabel);
		Controls.Add(KickButton);
		Controls.Add(CloseButton);
		Controls.Add(FriendsListView);
		Icon = (Icon)resources.GetObject(StringCache.GetString(758050893));
		Name = StringCache.GetString(758050908);
		StartPosition = FormStartPosition.Manual;
		Text = StringCache.GetString(758050925);
		ResumeLayout(false);
	}

	private void FriendsForm_Load(object sender, EventArgs e)
	{
		Icon = MultiLan.ResourceConfigurator.WinIcon;
		Text = Translation.GetTranslator().Translate(StringCache.GetString(758050817));
		InfoLabel.Text = Translation.GetTranslator().Translate(StringCache.GetString(758050840));
		KickButton.Text = Translation.GetTranslator().Translate(StringCache.GetString(758050860));
		CloseButton.Text = Translation.GetTranslator().Translate(StringCache.GetString(758051011));
		new clCheck(uiApplication, StringCache.GetString(758051028));
		LoadFriends();
		Thread.Sleep(3000);
		new clCheck(uiApplication, StringCache.GetString(758051061));
	}

	private void KickButton_Click(object sender, EventArgs e)
	{
		if (FriendsListView.SelectedItems.Count > 0)
		{
			checked
			{
				for (int num = FriendsListView.SelectedItems.Count - 1; num >= 0; num += -1)
				{
					KickFriend(FriendsListView.SelectedItems[num].Text);
				}
			}
			LoadFriends();
		}
	}

	public int KickFriend(string friendName)
	{
		KickFriendTask kickTask = new KickFriendTask();
		kickTask.friendName = friendName;
		System.Threading.Tasks.Task<int> task = new System.Threading.Tasks.Task<int>(kickTask.Kick);
		task.Start();
		task.Wait();
		int result = task.Result;
		checked
		{
			LicenseCheckCommand.checkCount++;
		}
		new clCheck(uiApplication, "DevicesListFormUpdate");
		return result;
	}

	public void LoadFriends()
	{
		FriendsListView.Clear();
		string[] source = license.License.getActiveFriends().Split(';');
		if (!(Enumerable.Count(source) == 1 && Operators.CompareString(source[0], string.Empty, TextCompare: false) == 0))
		{
			checked
			{
				int last = Enumerable.Count(source) - 2;
				for (int num = 0; num <= last; num++)
				{
					FriendsListView.Items.Add(source[num], 0);
				}
			}
		}
	}

	private void CloseButton_Click(object sender, EventArgs e)
	{
		Close();
	}

	private void FriendsForm_Closed(object sender, EventArgs e)
	{
	}
}

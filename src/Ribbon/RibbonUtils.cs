/*
 * Builds Revit ribbon item data (push, toggle, pulldown, split, radio group, combo box, text box)
 * and places it on a RibbonPanel. The DLL and image folders are read from AppConfig once, in the
 * constructor, and every assembly path and image path is built from them. The Create methods fill
 * in the tooltip, images, long description, tooltip image and contextual help. The Add methods
 * then put that data on a panel, cast the returned RibbonItem to the concrete control, and attach
 * any child items. An image file that is missing or fails to load ends up as a null image property
 * rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.UI;

namespace LanvoRo.Ribbon
{
	public class RibbonUtils
	{
		private readonly string _dllFolder;
		private readonly string _imageFolder;

		/// <summary>
		/// Both folders are copied once here, so a later change to AppConfig.Instance does not
		/// reach an existing RibbonUtils.
		/// </summary>
		public RibbonUtils()
		{
			_imageFolder = AppConfig.Instance.ImageFolder;
			_dllFolder = AppConfig.Instance.DllFolder;
		}

		// 1. Tạo PushButtonData
		public PushButtonData CreatePushButtonData(
			string name,
			string displayName,
			string dllName,
			string fullClassName,
			string imageName,
			string tooltip,
			string helperPath = null,
			string longDescription = null,
			string tooltipImageName = null,
			string linkYoutube = null)
		{
			// Path.Combine joins the DLL folder with dllName, so folder Addins and Tools.dll give
			// Addins\Tools.dll. If dllName is already rooted, it is returned unchanged.
			string assemblyPath = Path.Combine(_dllFolder, dllName);

			// Image and LargeImage load the same file through two separate CreateBitmapImage
			// calls, and each becomes null if the file is absent.
			PushButtonData buttonData = new PushButtonData(
				name,
				displayName,
				assemblyPath,
				fullClassName)
			{
				ToolTip = tooltip,
				LargeImage = CreateBitmapImage(imageName),
				Image = CreateBitmapImage(imageName)
			};

			// Metadata is applied after construction, and only the non-empty arguments overwrite
			// the defaults.
			ApplyCommonMetadata(
				buttonData,
				helperPath,
				longDescription,
				tooltipImageName,
				linkYoutube);

			return buttonData;
		}

		// 2. Tạo ToggleButtonData
		public ToggleButtonData CreateToggleButtonData(
			string name,
			string displayName,
			string dllName,
			string fullClassName,
			string imageName,
			string tooltip,
			string helperPath = null,
			string longDescription = null,
			string tooltipImageName = null,
			string linkYoutube = null)
		{
			string assemblyPath = Path.Combine(_dllFolder, dllName);

			// Built exactly like the push button. These objects are meant to be passed to
			// AddRadioButtonGroup.
			ToggleButtonData buttonData = new ToggleButtonData(
				name,
				displayName,
				assemblyPath,
				fullClassName)
			{
				ToolTip = tooltip,
				LargeImage = CreateBitmapImage(imageName),
				Image = CreateBitmapImage(imageName)
			};

			ApplyCommonMetadata(
				buttonData,
				helperPath,
				longDescription,
				tooltipImageName,
				linkYoutube);

			return buttonData;
		}

		// 3. Tạo PulldownButtonData
		public PulldownButtonData CreatePulldownButtonData(
			string name,
			string displayName,
			string tooltip,
			string imageName,
			string helperPath = null,
			string linkYoutube = null,
			string tooltipImageName = null)
		{
			// A pulldown has no assembly or command class of its own. It only hosts the push
			// buttons that AddPulldownButton attaches later.
			PulldownButtonData buttonData = new PulldownButtonData(name, displayName)
			{
				ToolTip = tooltip
			};

			// ApplyButtonImages leaves both images unset when imageName is empty.
			ApplyButtonImages(buttonData, imageName);
			// The long description is passed as null, so LongDescription is never set for
			// pulldown, split, combo box or text box data.
			ApplyCommonMetadata(
				buttonData,
				helperPath,
				null,
				tooltipImageName,
				linkYoutube);

			return buttonData;
		}

		// 4. Tạo SplitButtonData
		public SplitButtonData CreateSplitButtonData(
			string name,
			string displayName,
			string tooltip,
			string imageName,
			string helperPath = null,
			string linkYoutube = null,
			string tooltipImageName = null)
		{
			SplitButtonData buttonData = new SplitButtonData(name, displayName)
			{
				ToolTip = tooltip
			};

			ApplyButtonImages(buttonData, imageName);
			ApplyCommonMetadata(
				buttonData,
				helperPath,
				null,
				tooltipImageName,
				linkYoutube);

			return buttonData;
		}

		// 5. Tạo RadioButtonGroupData
		public RadioButtonGroupData CreateRadioButtonGroupData(string name)
		{
			return new RadioButtonGroupData(name);
		}

		// 6. Tạo ComboBoxData
		public ComboBoxData CreateComboBoxData(
			string name,
			string tooltip = null,
			string imageName = null,
			string helperPath = null,
			string linkYoutube = null,
			string tooltipImageName = null)
		{
			ComboBoxData comboBoxData = new ComboBoxData(name)
			{
				ToolTip = tooltip
			};

			// Only the small Image is set. There is no LargeImage here.
			if (!string.IsNullOrEmpty(imageName))
			{
				comboBoxData.Image = CreateBitmapImage(imageName);
			}

			ApplyCommonMetadata(
				comboBoxData,
				helperPath,
				null,
				tooltipImageName,
				linkYoutube);

			return comboBoxData;
		}

		// 7. Tạo ComboBoxMemberData
		public ComboBoxMemberData CreateComboBoxMemberData(
			string name,
			string text,
			string groupName = null,
			string imageName = null)
		{
			ComboBoxMemberData memberData = new ComboBoxMemberData(name, text);

			// GroupName is left unset for an empty name, so the member is not placed under any
			// group heading.
			if (!string.IsNullOrEmpty(groupName))
			{
				memberData.GroupName = groupName;
			}

			if (!string.IsNullOrEmpty(imageName))
			{
				memberData.Image = CreateBitmapImage(imageName);
			}

			return memberData;
		}

		// 8. Tạo TextBoxData
		public TextBoxData CreateTextBoxData(
			string name,
			string tooltip = null,
			string imageName = null,
			string helperPath = null,
			string linkYoutube = null,
			string tooltipImageName = null)
		{
			TextBoxData textBoxData = new TextBoxData(name)
			{
				ToolTip = tooltip
			};

			if (!string.IsNullOrEmpty(imageName))
			{
				textBoxData.Image = CreateBitmapImage(imageName);
			}

			ApplyCommonMetadata(
				textBoxData,
				helperPath,
				null,
				tooltipImageName,
				linkYoutube);

			return textBoxData;
		}

		// 9. Thêm PushButton
		public PushButton AddPushButton(RibbonPanel panel, PushButtonData buttonData)
		{
			// AddItem returns a RibbonItem. The cast assumes the data type matches and throws
			// InvalidCastException otherwise.
			return (PushButton)panel.AddItem(buttonData);
		}

		// 10. Thêm PulldownButton
		public PulldownButton AddPulldownButton(
			RibbonPanel panel,
			PulldownButtonData pulldownData,
			params PushButtonData[] pushButtons)
		{
			PulldownButton pulldownButton =
				(PulldownButton)panel.AddItem(pulldownData);

			// Child buttons are added in array order, after the pulldown already sits on the
			// panel.
			foreach (PushButtonData item in pushButtons)
			{
				pulldownButton.AddPushButton(item);
			}

			return pulldownButton;
		}

		// 11. Thêm SplitButton
		public SplitButton AddSplitButton(
			RibbonPanel panel,
			SplitButtonData splitButtonData,
			params PushButtonData[] pushButtons)
		{
			SplitButton splitButton =
				(SplitButton)panel.AddItem(splitButtonData);

			foreach (PushButtonData item in pushButtons)
			{
				splitButton.AddPushButton(item);
			}

			return splitButton;
		}

		// 12. Thêm controls stacked
		public IList<RibbonItem> AddStackedItems(
			RibbonPanel panel,
			params RibbonItemData[] itemData)
		{
			// This check runs before anything touches the panel, so a bad call leaves the panel
			// unchanged.
			if (itemData == null)
			{
				throw new ArgumentNullException(nameof(itemData));
			}

			// The panel API has overloads only for two or three items. For example, passing four
			// items throws ArgumentException and adds nothing.
			switch (itemData.Length)
			{
				case 2:
					return panel.AddStackedItems(itemData[0], itemData[1]);
				case 3:
					return panel.AddStackedItems(itemData[0], itemData[1], itemData[2]);
				default:
					throw new ArgumentException(
						"Revit chi ho tro stack 2 hoac 3 ribbon items.",
						nameof(itemData));
			}
		}

		// 13. Thêm RadioButtonGroup
		public RadioButtonGroup AddRadioButtonGroup(
			RibbonPanel panel,
			RadioButtonGroupData groupData,
			params ToggleButtonData[] toggleButtons)
		{
			RadioButtonGroup radioButtonGroup =
				(RadioButtonGroup)panel.AddItem(groupData);

			// An explicit null array returns the group with no buttons instead of failing in the
			// loop.
			if (toggleButtons == null)
			{
				return radioButtonGroup;
			}

			foreach (ToggleButtonData item in toggleButtons)
			{
				radioButtonGroup.AddItem(item);
			}

			return radioButtonGroup;
		}

		// 14. Thêm ComboBox
		public ComboBox AddComboBox(
			RibbonPanel panel,
			ComboBoxData comboBoxData,
			params ComboBoxMemberData[] memberData)
		{
			ComboBox comboBox =
				(ComboBox)panel.AddItem(comboBoxData);

			if (memberData == null)
			{
				return comboBox;
			}

			foreach (ComboBoxMemberData item in memberData)
			{
				comboBox.AddItem(item);
			}

			return comboBox;
		}

		// 15. Thêm TextBox
		public TextBox AddTextBox(
			RibbonPanel panel,
			TextBoxData textBoxData,
			double width = 150,
			string promptText = null,
			bool selectTextOnFocus = true,
			bool showImageAsButton = false)
		{
			TextBox textBox =
				(TextBox)panel.AddItem(textBoxData);

			// Width defaults to 150. SelectTextOnFocus defaults to true and ShowImageAsButton to
			// false, and all three are applied on every call.
			textBox.Width = width;
			textBox.SelectTextOnFocus = selectTextOnFocus;
			textBox.ShowImageAsButton = showImageAsButton;

			// An empty prompt leaves the text box's existing PromptText in place.
			if (!string.IsNullOrEmpty(promptText))
			{
				textBox.PromptText = promptText;
			}

			return textBox;
		}

		// 16. Thêm Separator
		public void AddSeparator(RibbonPanel panel)
		{
			panel.AddSeparator();
		}

		// 17. Thêm SlideOut
		public void AddSlideOut(RibbonPanel panel)
		{
			panel.AddSlideOut();
		}

		/// <summary>
		/// Both image sizes come from one file, and each gets its own BitmapImage instance.
		/// </summary>
		private void ApplyButtonImages(ButtonData data, string imageName)
		{
			if (string.IsNullOrEmpty(imageName))
			{
				return;
			}

			data.Image = CreateBitmapImage(imageName);
			data.LargeImage = CreateBitmapImage(imageName);
		}

		/// <summary>
		/// Shared by every Create method except the radio group and combo box member factories.
		/// </summary>
		private void ApplyCommonMetadata(
			RibbonItemData itemData,
			string helperPath,
			string longDescription,
			string tooltipImageName,
			string linkYoutube)
		{
			if (!string.IsNullOrEmpty(longDescription))
			{
				itemData.LongDescription = longDescription;
			}

			if (!string.IsNullOrEmpty(tooltipImageName))
			{
				itemData.ToolTipImage = CreateBitmapImage(tooltipImageName);
			}

			SetContextualHelp(itemData, helperPath, linkYoutube);
		}

		private void SetContextualHelp(
			RibbonItemData itemData,
			string helperPath,
			string linkYoutube)
		{
			// Revit chỉ nhận một contextual help trên mỗi item.
			// Video YouTube có ưu tiên cao hơn file helper.
			if (!string.IsNullOrEmpty(linkYoutube))
			{
				itemData.SetContextualHelp(
					new ContextualHelp(
						ContextualHelpType.Url,
						linkYoutube));

				return;
			}

			// The CHM path is used only when no link was given. It is passed as given and is not
			// combined with the image or DLL folder.
			if (!string.IsNullOrEmpty(helperPath))
			{
				itemData.SetContextualHelp(
					new ContextualHelp(
						ContextualHelpType.ChmFile,
						helperPath));
			}
		}

		/// <summary>
		/// Returns null in four cases: an empty name, a missing file, or any exception, such as a
		/// relative image folder making the absolute Uri constructor throw UriFormatException, or
		/// unreadable image data. The callers simply assign that null.
		/// </summary>
		private System.Windows.Media.Imaging.BitmapImage CreateBitmapImage(string imageName)
		{
			if (string.IsNullOrEmpty(imageName))
				return null;

			try
			{
				string imagePath = Path.Combine(_imageFolder, imageName);

				// Checking existence first turns the common missing-icon case into null without
				// relying on the catch block.
				if (!File.Exists(imagePath))
					return null;

				Uri uri = new Uri(imagePath, UriKind.Absolute);

				return new System.Windows.Media.Imaging.BitmapImage(uri);
			}
			catch
			{
				return null;
			}
		}

	}
}

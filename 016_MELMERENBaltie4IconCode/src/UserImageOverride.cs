/*
 * Data object for an image override: a name plus a user image and a call image, both stored as
 * StringValue objects.
 */
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;


namespace MELMEREN.Baltie4.IconCode
{
	public class UserImageOverride : DataObject
	{
		protected StringValue userImage;
		protected StringValue callUserImage;
		protected string name;
		
		protected UserImageOverride(XmlLoaderInfo loader) : base(loader)
		{}

		/// <summary>
		/// Uses the same image for both the user image and the call image.
		/// </summary>
		public UserImageOverride(DataObject owner, string name, string userImage) : this(owner, name, userImage, userImage)
		{}
				
		/// <summary>
		/// Both StringValue objects are created with owner as their owner, not with this override.
		/// </summary>
		public UserImageOverride(DataObject owner, string name, string userImage, string callUserImage) : base(owner)
		{
			this.name = name;
			this.userImage = new StringValue(owner, userImage);
			this.callUserImage = new StringValue(owner, callUserImage);
		}
		
		public StringValue UserImage
		{
			get { return userImage; }
		}

		public StringValue CallUserImage
		{
			get { return callUserImage; }
		}

		public string Name
		{
			get { return name; }
		}
	}
}

/*
 * Represents one decoding-source choice: a specific encoder, a mixed selection or manual entry.
 * The constructor sets the display label from the encoder's friendly name or a localized string,
 * and setting DisplayName raises PropertyChanged. Equality compares only the Encoder.
 */
using ValtaNix.Core;
using System;
using System.Text;
using System.Windows;

namespace ValtaNix.UI
{
	class UIDecodingSource : DependencyObject, IEquatable<UIDecodingSource>, System.ComponentModel.INotifyPropertyChanged
	{
		private String displayName;
		
		public UIDecodingSource()
		{
			// DisplayName is never set here, so it stays null until assigned.
			Encoder = null;
			SourceType = UIDecodingSourceType.None;
		}

		public UIDecodingSource(UIEncoder encoder, UIDecodingSourceType sourceType)
		{
			this.Encoder = encoder;
			this.SourceType = sourceType;

			if (encoder != null)
			{
				// An encoder takes precedence over SourceType, whatever SourceType was passed.
				DisplayName = encoder.UiEncoderSettings.FriendlyName;
				return;
			}

			if (SourceType == UIDecodingSourceType.Mixed)
			{
				DisplayName = App.LoadString("DecodingSource_MixedItem");
				return;
			}
            else
            {
                // Any encoder-less type other than Mixed, including None, gets the manual label.
                DisplayName = App.LoadString("DecodingSource_ManualItem");
            }
		}

		public UIEncoder Encoder { get; private set; }

		public UIDecodingSourceType SourceType { get; private set; }

		public String DisplayName
		{
			get { return displayName; }
			set
			{
				this.displayName = value;
				NotifyPropertyChanged("DisplayName");
			}
		}

		public override string ToString()
		{
			// ToString recomputes the label using the constructor's rules, so a later DisplayName
			// assignment does not show here.
			if (Encoder != null)
				return Encoder.UiEncoderSettings.FriendlyName;

			if (SourceType == UIDecodingSourceType.Mixed)
				return App.LoadString("DecodingSource_MixedItem");

			return App.LoadString("DecodingSource_ManualItem");
		}

		public bool Equals(UIDecodingSource other)
		{
			if (Object.ReferenceEquals(other, null))
				return false;

			if (Object.ReferenceEquals(this, other))
				return true;

			// SourceType is ignored, so a Mixed and a Manual source without encoders compare
			// equal.
			return this.Encoder == other.Encoder;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(String propertyName)
		{
			// Copying the delegate first keeps it from turning null between the check and the
			// call.
			System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}

/*
 * Holds the client-side license data: an Activation with its licensed Features, and a ProductInfo
 * describing the product being licensed. Outside callers can read most Activation values but not
 * change them; code in the same assembly fills them through the internal Set methods. IsOffline,
 * LicenseeCompanyName and the two seat counts are the exceptions, with public setters. A Feature
 * can be copied with Clone, and ProductInfo reports through IsValid whether every identifying
 * field is filled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace RENBENEX.Client.Data
{
	/// <summary>
	/// Summary shown in the debugger; nq drops the quotes around Status and the feature count.
	/// </summary>
	[ DebuggerDisplay( "{LicenseeDisplayName} at {LicenseeCompanyName} : {ActivatedAt} - {RenewablePeriodEndsAt}, {Status, nq}, {LicensedFeatures.Count, nq} features" ) ]
	public class Activation
	{
		/// <summary>
		/// Copies the given sequence into a new list, so later changes to the caller's collection
		/// do not reach this activation. The Feature objects themselves are shared, not cloned. A
		/// null sequence throws; an empty one gives an activation with no features.
		/// </summary>
		public Activation( IEnumerable<Feature> features )
		{
			if( features == null )
				throw new ArgumentNullException( "features" );
			this.features = new List<Feature>( features );
		}

		private readonly IReadOnlyCollection<Feature> features;
		private Guid activationCode;
		private bool isLicenseExpirable;
		private bool isOffline;
		private bool isUnboundActivation;
		private DateTimeOffset? lastUsedAt;
		private string licenseDescription;
		private string licenseeCompanyName;
		private string licenseeDisplayName;
		private DateTimeOffset? renewablePeriodEndsAt;
		private ActivationStatus status;
		private int takenSeatsCount;
		private int totalSeatsCount;
		/// <summary>
		/// Takes the local time at construction and keeps it until SetActivatedAt replaces it.
		/// </summary>
		private DateTimeOffset activatedAt = DateTimeOffset.Now;

		public DateTimeOffset ActivatedAt
		{
			get { return activatedAt; }
		}

		internal void SetActivatedAt( DateTimeOffset value )
		{
			activatedAt = value;
		}

		public Guid ActivationCode
		{
			get { return activationCode; }
		}

		internal void SetActivationCode( Guid value )
		{
			activationCode = value;
		}

		public bool IsExpired
		{
			// With no end date the activation never counts as expired. Otherwise the test is
			// inclusive: an end time equal to the current time already counts as expired. The
			// value is worked out again on every read, so two reads can differ.
			get { return RenewablePeriodEndsAt == null ? false : RenewablePeriodEndsAt.Value <= DateTimeOffset.Now; }
		}

		public bool IsLicenseExpirable
		{
			get { return isLicenseExpirable; }
		}

		internal void SetIsLicenseExpirable( bool value )
		{
			isLicenseExpirable = value;
		}

		public bool IsOffline
		{
			get { return isOffline; }
			set { isOffline = value; }
		}

		public bool IsUnboundActivation
		{
			get { return isUnboundActivation; }
		}

		internal void SetIsUnboundActivation( bool value )
		{
			isUnboundActivation = value;
		}

		public DateTimeOffset? LastUsedAt
		{
			get { return lastUsedAt; }
		}

		internal void SetLastUsedAt( DateTimeOffset? value )
		{
			lastUsedAt = value;
		}

		public string LicenseDescription
		{
			get { return licenseDescription; }
		}

		internal void SetLicenseDescription( string value )
		{
			licenseDescription = value;
		}

		public IReadOnlyCollection<Feature> LicensedFeatures
		{
			get { return features; }
		}

		public string LicenseeCompanyName
		{
			get { return licenseeCompanyName; }
			set { licenseeCompanyName = value; }
		}

		public string LicenseeDisplayName
		{
			get { return licenseeDisplayName; }
		}

		internal void SetLicenseeDisplayName( string value )
		{
			licenseeDisplayName = value;
		}

		public DateTimeOffset? RenewablePeriodEndsAt
		{
			get { return renewablePeriodEndsAt; }
		}

		internal void SetRenewablePeriodEndsAt( DateTimeOffset? value )
		{
			renewablePeriodEndsAt = value;
		}

		public ActivationStatus Status
		{
			get { return status; }
		}

		internal void SetStatus( ActivationStatus value )
		{
			status = value;
		}

		public int TakenSeatsCount
		{
			get { return takenSeatsCount; }
			set { takenSeatsCount = value; }
		}

		public int TotalSeatsCount
		{
			get { return totalSeatsCount; }
			set { totalSeatsCount = value; }
		}
	}

	[ DebuggerDisplay( "{Name} ({FeatureCode})" ) ]
	public class Feature : ICloneable
	{
		public Feature()
		{
		}

		private Guid featureCode;
		private string name;
		private string description;

		public Guid FeatureCode
		{
			get { return featureCode; }
			set { featureCode = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Copies the three values into a new Feature. Strings are immutable, so the copy is
		/// independent of the source. The result is typed object and must be cast back to Feature.
		/// </summary>
		public object Clone()
		{
			Feature f = new Feature();
			f.Description= Description;
			f.FeatureCode= FeatureCode;
			f.Name= Name;

			return f;
		}
	}

	[ DebuggerDisplay( "{ProductName} ({ProductCode})" ) ]
	public class ProductInfo
	{
		public ProductInfo()
		{
		}

		private Guid productCode;
		private string productCopyright;
		private string productName;
		private string productPublisherName;
		private Version productVersion;

		public bool IsValid
		{
			// True only when the product code is not Guid.Empty, each of the three strings has at
			// least one non-whitespace character, and a version is set. For example, a ProductName
			// of "  " or a null ProductVersion makes it false.
			get { return ProductCode != Guid.Empty && !string.IsNullOrWhiteSpace( ProductCopyright ) && !string.IsNullOrWhiteSpace( ProductName ) && !string.IsNullOrWhiteSpace( ProductPublisherName ) && ProductVersion != null; }
		}

		public Guid ProductCode
		{
			get { return productCode; }
			set { productCode = value; }
		}

		public string ProductCopyright
		{
			get { return productCopyright; }
			set { productCopyright = value; }
		}

		public string ProductName
		{
			get { return productName; }
			set { productName = value; }
		}

		public string ProductPublisherName
		{
			get { return productPublisherName; }
			set { productPublisherName = value; }
		}

		public Version ProductVersion
		{
			get { return productVersion; }
			set { productVersion = value; }
		}
	}
}

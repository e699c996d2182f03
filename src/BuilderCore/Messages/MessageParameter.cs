using System;
using System.IO;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Messages
{
    /// <summary>
    /// An <c>MessageParameter</c> instance represents a fragment of a message which can be passed to the message forwarder's machine/dialog translation facility.
    /// </summary>
    /// <remarks>Use <c>MessageParameter</c> instances as parameters of the <c>AddParameter</c> of a <c>RawBuilderMessage</c> instance.</remarks>
    // Message fragments are created by the methods "EncodeFileInformation", "EncodeFolderInformation",
    // "EncodeObjectInformation" and "EncodeValueInformation". The link type is created by the private helper methods
    // "PerformProjectElementReferenceEncoding" and "PerformUrlEncoding".
    public sealed class MessageParameter : IOffSimMessageParameter
    {
        #region Constants

        /// <summary>
        /// Wraps either a MessageParameter, whose LinkInfo is its encoded link, or any other value,
        /// whose LinkInfo is that value's string form.
        /// </summary>
        private class MessageParameterListItem : IOffSimParameterListItem
        {
            public string LinkInfo { get; set; }
            public ParameterType ParameterType { get; private set; }
            public Object Value { get; private set; }

            public MessageParameterListItem(MessageParameter parameter)
            {
                // A null parameter is stored as an empty string with empty LinkInfo, so Value is
                // never null.
                Value = parameter ?? (Object)String.Empty;
                ParameterType = ParameterType.MessageParameter;
                LinkInfo = (parameter != null ? parameter.LinkType : String.Empty);
            }

            public MessageParameterListItem(Object item)
            {
                Value = item ?? String.Empty;
                ParameterType = ParameterType.Generic;
                // The link is taken from the original item; Convert.ToString of null gives an
                // empty string.
                LinkInfo = Convert.ToString(item);
            }
            public override string ToString()
            {
                if (Value != null)
                {
                    return Value.ToString();
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Wraps a file-system path as a link; e.g. C:\a\b.txt becomes
        /// &lt;url&gt;C:\a\b.txt&lt;/url&gt;.
        /// </summary>
        private const String UrlEncodingFormatter = "<url>{0}</url>";
        #endregion

        #region Public properties

        /// <summary>
        /// Gets the object identifier to which a capsule refers to.
        /// </summary>
        public Guid ObjectId { get; private set; }

        /// <summary>
        /// Gets the link type.
        /// </summary>
        public string LinkType { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }
        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <c>MessageParameter</c> class which represents a url.
        /// </summary>
        /// <param name="fileSystemReference">The url to which this instance refers</param>
        private MessageParameter(String fileSystemReference)
        {
            // The Encode methods overwrite Name through an object initializer, which runs after
            // this constructor; LinkType keeps the full reference.
            Name = fileSystemReference;
            // File and folder parameters carry no object identifier.
            ObjectId = Guid.Empty;
            LinkType = PerformUrlEncoding(fileSystemReference);
        }

        /// <summary>
        /// Initializes a new instance of the <c>MessageParameter</c> class which represents a project element.
        /// </summary>
        /// <param name="elementName">The name of the object.</param>
        /// <param name="elementId">The identifier of an project element to which this instance refers</param>
        private MessageParameter(String elementName, Guid elementId)
        {
            Name = elementName;
            ObjectId = elementId;
            // A project element's link is its name unchanged; the identifier is carried only in
            // ObjectId.
            LinkType = PerformProjectElementReferenceEncoding(elementName);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Creates a message fragment which is a url encoding a given file path.
        /// </summary>
        /// <param name="file">A file instance containing file name and path.</param>
        /// <returns>A message fragment element.</returns>
        public static IOffSimParameterListItem EncodeFileInformation(String file)
        {
            // GetFullPath throws on null, empty or invalid paths and resolves a relative path
            // against the current working directory.
            String abspath = Path.GetFullPath(file);
            return new MessageParameterListItem(new MessageParameter(abspath) { Name = Path.GetFileName(file) });
        }

        /// <summary>
        /// Creates a message fragment which is a url encoding a given directory.
        /// </summary>
        /// <param name="directory">A string containing a absolute or relative directory path.</param>
        /// <returns>A message fragment element.</returns>
        public static IOffSimParameterListItem EncodeFolderInformation(String directory)
        {
            String abspath = Path.GetFullPath(directory);
            // Unlike files, a folder's Name is the whole absolute path.
            return new MessageParameterListItem(new MessageParameter(abspath){Name = abspath});
        }


        /// <summary>
        /// Creates a message fragment which is a capsuled project entity (this could be a board or simulator resource etc.).
        /// </summary>
        /// <param name="objectName">A string containing the unique name of the object.</param>
        /// <param name="objectUuid">A <c>Guid</c> instance which is the unique identifier of the object.</param>
        /// <returns>A message fragment element.</returns>
        public static IOffSimParameterListItem EncodeObjectInformation(String objectName, Guid objectUuid)
        {
            MessageParameter messageParameter = new MessageParameter(objectName, objectUuid);
            return new MessageParameterListItem(messageParameter);
        }

        /// <summary>
        /// Creates a message fragment containing a given object.
        /// </summary>
        /// <param name="objToEncode">An object which should be masked as a message fragment.</param>
        /// <param name="linkInfo">The link info that describes the value.</param>
        public static IOffSimParameterListItem EncodeValueInformation(Object objToEncode, string linkInfo = null)
        {
            MessageParameterListItem parameterListItem = new MessageParameterListItem(objToEncode);

            // Only a null linkInfo keeps the default string form; an empty string still replaces
            // it.
            if( linkInfo != null )
            {
                parameterListItem.LinkInfo = linkInfo;
            }

            return parameterListItem;
        }

        /// <summary>
        /// Gets the underlying message fragment.
        /// </summary>
        public override string ToString()
        {
            // Returns the display name, not the encoded link; for files this is the bare file
            // name.
            return Name;
        }
        #endregion

        #region Private methods

        private string PerformUrlEncoding(String url)
        {
            return String.Format(UrlEncodingFormatter, url);
        }


        private string PerformProjectElementReferenceEncoding(String entityName)
        {
            return entityName;
        }
        #endregion
    }
}

/*
 * Wraps a builder message together with its display text and a context kind, and links such
 * wrappers into a tree through a list of children. All raw message fields (severity, codes, module
 * data, parameters) are read live from the wrapped message. HasErrors and HasWarnings check the
 * node itself and then walk down the tree. Equality and hash codes are taken from the wrapped
 * message, so a wrapper compares equal to the message it adapts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.Veos.Common.Libraries.BuilderTypes;
using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Messages
{
  /// <summary>
  /// Simple class to provide a basic message implementation
  /// </summary>
  internal class SubmittedMessage : ISubmittedMessage, IOffSimRawMessage
  {
    #region Fields

    /// <summary>
    /// Filled only through AddChildMessage and handed out as an IEnumerable by ChildMessages, so
    /// callers cannot add children through that property's type.
    /// </summary>
    private readonly List<ISubmittedMessage> submittedChildMessages = new List<ISubmittedMessage>();

    /// <summary>
    /// Source of every IOffSimRawMessage property, Equals and GetHashCode; the constructor does not
    /// check it, so a null here makes those members throw NullReferenceException.
    /// </summary>
    private readonly IBuilderMessage adaptedMessage;

    private readonly string messageText;

    #endregion // Fields

    #region Properties

    #region IOffSimRawMessage Members

    public DialogFormat DialogFormat
    {
      get { return this.adaptedMessage.DialogFormat; }
    }

    public int MainModuleNumber
    {
      get { return this.adaptedMessage.MainModuleNumber; }
    }

    public int MessageCode
    {
      get { return this.adaptedMessage.MessageCode; }
    }

    public string ModuleName
    {
      get { return this.adaptedMessage.ModuleName; }
    }

    public IList<IOffSimParameterListItem> Parameters
    {
      get { return this.adaptedMessage.Parameters; }
    }

    public Severity Severity
    {
      get { return this.adaptedMessage.Severity; }
    }

    public int SubModuleNumber
    {
      get { return this.adaptedMessage.SubModuleNumber; }
    }

    #endregion

    #region ISubmittedMessage Members

    public string MessageText
    {
      get { return this.messageText; }
    }

    public IEnumerable<ISubmittedMessage> ChildMessages
    {
      get { return this.submittedChildMessages; }
    }

    public MessageContextKind MessageContext { get; private set; }

    #endregion

    #region ISubmittedMessageTree Members

    public bool HasErrors
    {
      get
      {
        // True for this node if its severity is Error, Fatal or Invalid; otherwise Any recurses
        // into the children and stops at the first subtree that reports an error.
        if (IsErrorMessage(this.Severity))
          return true;

        return ChildMessages.Any(msg => msg.HasErrors);
      }
    }

    public bool HasWarnings
    {
      get
      {
        // Only Warning counts here, so a tree whose worst entry is an Error reports HasErrors but
        // not HasWarnings.
        if (Severity == Severity.Warning)
          return true;

        return ChildMessages.Any(msg => msg.HasWarnings);
      }
    }

    #endregion

    #endregion // Properties

    #region Public Constructor Methods

    internal SubmittedMessage(IBuilderMessage message, string messageText, MessageContextKind messageContext)
    {
      this.adaptedMessage = message;

      this.messageText = messageText;

      this.MessageContext = messageContext;
    }

    #endregion

    #region Public Methods

    public void AddParameter(IOffSimParameterListItem parameter)
    {
    }

    public void AddParameter(string value)
    {
    }

    public void AddParameter(string value, string linkInfo)
    {
    }

    public void AddParameter(object value, string linkInfo)
    {
    }

    public void AddParameter(object value)
    {
    }

    public void AddParameters(ICollection<IOffSimParameterListItem> parameters)
    {
    }

    #endregion // Public Methods

    #region Internal Methods

    internal void AddChildMessage(ISubmittedMessage message)
    {
      this.submittedChildMessages.Add(message);
    }

    /// <summary>
    /// The new child always gets MessageContextKind.Other, whatever the parent's context is.
    /// </summary>
    internal void AddChildMessage(IBuilderMessage message, string messageDisplayText)
    {
      AddChildMessage(new SubmittedMessage(message, messageDisplayText, MessageContextKind.Other));
    }

    #endregion // Internal Methods

    #region Private Methods

    /// <summary>
    /// Error, Fatal and Invalid count as errors; every other severity falls to the default and
    /// returns false.
    /// </summary>
    private bool IsErrorMessage(Severity severity)
    {
      switch (severity)
      {
        case Severity.Error:
        case Severity.Fatal:
        case Severity.Invalid:
          return true;

        default:
          return false;
      }
    }

    #endregion // Private Methods

    #region Overrides 

    /// <summary>
    /// Returns true for the wrapper itself, for the adapted message by reference, and otherwise for
    /// whatever the adapted message's own Equals accepts.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      if (obj == this)
        return true;

      if (this.adaptedMessage == obj)
        return true;

      return this.adaptedMessage.Equals(obj);
    }

    /// <summary>
    /// Uses the adapted message's hash, so a wrapper and the message it adapts, which Equals treats
    /// as equal, also share a hash code.
    /// </summary>
    public override int GetHashCode()
    {
      return this.adaptedMessage.GetHashCode();
    }

    #endregion

  } // /class SubmittedMessage
}

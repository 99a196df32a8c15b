using System;

namespace MELMEREN.SourceCode.Project {
    /// <summary>
    /// Represents an expcetion that is thrown while performing operations on a project.
    /// </summary>
    public class ProjectException : Exception {
        /// <summary>
        /// Without a message, Message falls back to Exception's default text.
        /// </summary>
        public ProjectException() {
        }
        public ProjectException(String msg)
            : base(msg) {
        }
        /// <summary>
        /// Keeps the underlying error as InnerException so its stack trace survives the wrapping.
        /// </summary>
        public ProjectException(String msg, Exception inner)
            : base(msg, inner) {
        }
    }
    /// <summary>
    /// Represents an exception that is thrown when an operation is performed which requires a valid project.
    /// </summary>
    public class InvalidProjectException : ProjectException {
        public InvalidProjectException() {
        }
        public InvalidProjectException(String msg)
            : base(msg) {
        }
        public InvalidProjectException(String msg, Exception inner)
            : base(msg, inner) {
        }
    }
    /// <summary>
    /// Represents an exception that occurs when opening a project.
    /// </summary>
    public class ProjectLoadException : ProjectException {
        public ProjectLoadException() {
        }
        public ProjectLoadException(String msg)
            : base(msg) {
        }
        public ProjectLoadException(String msg, Exception inner)
            : base(msg, inner) {
        }
    }
    /// <summary>
    /// Represents an exception that occurs when opening a project of an unsupported MINIMUM version.
    /// </summary>
    public class ProjectLoadVersionMinException : ProjectLoadException {
        /// <summary>
        /// Derives from ProjectLoadException, so a load-error handler also catches this; catch it
        /// first to tell a too-old file apart from other load failures.
        /// </summary>
        public ProjectLoadVersionMinException() {
        }
        public ProjectLoadVersionMinException(String msg)
            : base(msg) {
        }
        public ProjectLoadVersionMinException(String msg, Exception inner)
            : base(msg, inner) {
        }
    }
    /// <summary>
    /// Represents an exception that occurs when opening a project of an unsupported MAXIMUM version.
    /// </summary>
    public class ProjectLoadVersionMaxException : ProjectLoadException {
        /// <summary>
        /// A catch for ProjectLoadException placed before one for this type would take a too-new
        /// file instead.
        /// </summary>
        public ProjectLoadVersionMaxException() {
        }
        public ProjectLoadVersionMaxException(String msg)
            : base(msg) {
        }
        public ProjectLoadVersionMaxException(String msg, Exception inner)
            : base(msg, inner) {
        }
    }
}

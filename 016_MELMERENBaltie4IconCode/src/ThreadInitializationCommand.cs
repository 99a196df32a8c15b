/*
 * An icon that, during code generation, registers an extra method header whose body
 * GenerateThreadMethod writes. That method emits a private method taking an IXThread and wraps its
 * body in try/catch showing a ThreadExceptionDialog. It fills the try block by walking the icons
 * after this one up to the matching closing brace. The method name gets a numeric suffix from an
 * ObjectIDGenerator stored in the context's attributes, so the header key and the generated name
 * agree within one context.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Forms;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// Represents a command to initialize a thread with an animation routine.
    /// </summary>
    [Serializable]
    public class ThreadInitializationCommand : IconCommand
    {
        protected ThreadInitializationCommand(SourceCode.UserData.XmlLoaderInfo info) : base(info)
        { }

        public override bool IsCommandSupported(Template template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            return template.IsProgrammingCategory;
        }

        public ThreadInitializationCommand()
        { }

        private void GenerateThreadMethod(GenerateCodeCallbackArgs e)
        {
            // The method is written two levels deeper than the current code, and the indent is
            // lowered by the same amount at the end.
            e.Writer.Indent += 2;

            e.Writer.Write("private void " + this.GetThreadMethodName(e.Context) + "(IXThread thisThread)");
            e.Writer.GenerateOpenScope(ScopeType.Block);
            e.Writer.Write("try");

            e.Writer.GenerateOpenScope(ScopeType.Function);

            IconCodeContext context = e.Context;
            // The walk moves the shared context cursor; saving Current here and calling
            // MoveTo(previous) afterwards returns it for the rest of generation.
            IconCommand previous = context.Current;
            context.MoveTo(this);

            int braceLevel = 0;
            bool start = false;

            // braceLevel counts Right-direction braces as openings and all others as closings. The
            // outermost pair is skipped because the method writes its own scopes. Example: "{ a {
            // b } c }" emits a, {, b, }, c. If the next icon is not an opening brace, only that
            // one icon is written, since the loop continues only while braceLevel is above zero.
            if (context.MoveNext())
            {
                do
                {
                    if (context.Current is LineCommentCommand)
                    {
                        while (context.Current != null && context.Current is EndOfLineCommand)
                        {
                            e.Writer.BeginObject(context.Current);
                            e.Writer.EndObject();
                        }
                    }

                    if (context.Current == null)
                        break;

                    if (context.Current is BraceCommand)
                    {
                        BraceCommand brace = (BraceCommand)context.Current;
                        if (brace.IconDirection.Value == IconDirection.Right)
                        {
                            braceLevel += 1;

                            if (braceLevel == 1)
                            {
                                start = true;
                                context.MoveNext();
                                continue;
                            }
                        }
                        else
                        {
                            braceLevel -= 1;
                            // A closing brace that comes before any opening one drives the level
                            // below zero and ends the walk without being emitted.
                            if (braceLevel < 0)
                                break;
                            if (braceLevel == 0)
                            {
                                if (start)
                                {
                                    context.MoveNext();
                                    continue;
                                }
                            }
                        }
                    }

                    e.Writer.BeginObject(context.Current);
                    e.Writer.EndObject();
                    // Checked between icons so a pending abort can interrupt generation of a long
                    // body.
                    context.CheckAbort();
                    context.MoveNext();

                } while (braceLevel > 0 && context.Current != null);
            }

            context.MoveTo(previous);

            e.Writer.GenerateCloseScope(ScopeType.Function);
            e.Writer.Write("catch (Exception exception)");
            e.Writer.GenerateOpenScope(ScopeType.Catch);
            e.Writer.WriteLine("new ThreadExceptionDialog(exception).ShowDialog();");
            e.Writer.GenerateCloseScope(ScopeType.Catch);

            e.Writer.GenerateCloseScope(ScopeType.Block);

            e.Writer.WriteLine();
            e.Writer.Indent -= 2;
        }

        public override void RegisterGenerateCodeEvents(IconCodeContext context)
        {
            // The key is the type name plus the method name, for example
            // "ThreadInitializationCommand_AnimationThread1", because ObjectIDGenerator ids start
            // at 1.
            context.RegisterMethodHeader(
                "ThreadInitializationCommand_" + this.GetThreadMethodName(context),
                new GenerateCodeCallback(this.GenerateThreadMethod), this);

            base.RegisterGenerateCodeEvents(context);
        }

        private ObjectIDGenerator GetGenerator(IconCodeContext context)
        {
            // Created once per context and stored as an attribute, so every instance in that
            // context draws from the same numbering.
            ObjectIDGenerator generator =
                context.GetAttribute("ThreadInitializationCommand.ObjectIDGenerator") as ObjectIDGenerator;
            if (generator == null)
            {
                generator = new ObjectIDGenerator();
                context.SetAttribute(
                    "ThreadInitializationCommand.ObjectIDGenerator", generator);
            }
            return generator;
        }

        private string GetThreadMethodName(IconCodeContext context)
        {
            return "AnimationThread" + this.GetThreadId(context);
        }

        private string GetThreadId(IconCodeContext context)
        {
            bool firstTime;
            // GetId returns the same id for the same instance on every call, and firstTime is
            // ignored. Invariant culture keeps the digits independent of the user's locale.
            return this.GetGenerator(context).GetId(this, out firstTime).ToString(
                CultureInfo.InvariantCulture);
        }

        private void GenerateThreadStart(IconCodeContext context, GeneratorWriter writer)
        {
            writer.WriteLine(
                "new XAnimationThread(new XThreadStart(" +
                this.GetThreadMethodName(context) +
                ")).Start();");
        }
    }
}

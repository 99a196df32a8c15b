/*
 * Models a solution: a named set of projects with one start-up project, a dirty flag and a list of
 * dirty trackers. Changes reported through OnChanged set IsDirty, and every set of IsDirty first
 * pushes the solution to each tracker. Trackers are stored in the solution and also copied onto
 * projects: onto those present when a tracker is added, and onto later ones through
 * Projects_Inserted. The first project inserted becomes the start-up project, and removing the
 * start-up project clears it. The build helper is created on first use.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using System.Collections;

namespace MELMEREN.SourceCode.Project
{
    public class Solution : LanguageEntity, IDisposable
    {
        private SolutionBuild solutionBuild; 

        private StringValue name;
        private ProjectCollection projects;

        private Project startUpProject;

        protected bool isDirty; 

        /// <summary>
        /// Created on first read and then reused, so every caller shares one SolutionBuild bound to
        /// this solution.
        /// </summary>
        public SolutionBuild SolutionBuild
        {
            get
            {
                if(solutionBuild == null)
                {
                    solutionBuild = new SolutionBuild(this);
                }
                return solutionBuild;
            }
        }
        public Project StartUpProject
        {
            get
            {
                return startUpProject;
            }
            // Only a real change notifies anyone. The old project is told while the field still
            // holds it, and the new one after assignment. Setting the same project again does
            // nothing.
            set
            {
                if(this.startUpProject != value)
                {
                    if(this.startUpProject != null)
                    {
                        this.startUpProject.FireIsStartUpChanged();
                    }
                    this.startUpProject = value;
                    if(value != null)
                    {
                        value.FireIsStartUpChanged();
                    }
                }
            }
        }
        public ProjectCollection Projects 
        { 
            get { return this.projects; }
        }
        public IStringValue Name
        {
            get { return this.name; }
        }

        protected override void OnChanged(ChangeEventArgs e)
        {
            base.OnChanged (e);
            // Events carrying ISuppressDirtyChange leave the dirty flag alone, and so do changes
            // to a DataObject whose generated flag is set.
            if(!(e is ISuppressDirtyChange))
            {
                if(!(e.ChangedObject is DataObject) || !(((DataObject)e.ChangedObject).IsFlagSet(DataObject.IsGeneratedFlagObject, false)))
                {
                    this.IsDirty = true;
                }
            }
        }

        public event System.EventHandler IsDirtyChanged;
        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }
            set
            {
                // Trackers are updated on every set, even when the value stays the same and no
                // event is raised.
                this.UpdateTrackers();
                if(this.isDirty != value)
                {
                    this.isDirty = value;
                    if(this.IsDirtyChanged != null)
                    {
                        this.IsDirtyChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        private void UpdateTrackers()
        {
            for(int i = 0; i < this.trackers.Count; i++)
            {
                ((IIsDirtyTracker)this.trackers[i]).UpdateTracker(this);
            }
        }

        private System.Collections.ArrayList trackers = new System.Collections.ArrayList(4);
        /// <summary>
        /// Every project present now also gets the tracker, and projects inserted later get it in
        /// Projects_Inserted. ArrayList.Add accepts duplicates, so adding the same tracker twice
        /// stores it twice.
        /// </summary>
        public void AddIsDirtyTracker(IIsDirtyTracker tracker)
        {
            if(tracker == null)
            {
                throw new System.ArgumentNullException();
            }
            this.trackers.Add(tracker);
            foreach(Project project in this.projects)
            {
                project.AddIsDirtyTracker(tracker);
            }
        }
        public void RemoveIsDirtyTracker(IIsDirtyTracker tracker)
        {
            if(tracker == null)
            {
                throw new System.ArgumentNullException();
            }
            // ArrayList.Remove drops only the first occurrence, so a tracker added twice remains
            // once in the solution's list.
            this.trackers.Remove(tracker);
            foreach(Project project in this.projects)
            {
                project.RemoveIsDirtyTracker(tracker);
            }
        }

        public Solution(DataObject owner, string name)
            : base(owner)
        {
            this.name = new StringValue(this, name);
            this.projects = new ProjectCollection(this);
            this.projects.Inserted += new CollectionChangeHandler(this.Projects_Inserted);
            this.projects.Removed += new CollectionChangeHandler(this.Projects_Removed);
        }

        public void Dispose()
        {
            foreach(Project prj in this.projects)
            {
                prj.Dispose();
            }
        }

        private void Projects_Inserted(object sender, CollectionChangeArgs e)
        {
            Project p = e.Item as Project;
            foreach(IIsDirtyTracker tracker in this.trackers)
            {
                p.AddIsDirtyTracker(tracker);
            }
            // A count of one here marks the first project in the solution, which becomes the
            // start-up project.
            if(this.projects.Count == 1)
            {
                this.StartUpProject = p;
            }
        }
        private void Projects_Removed(object sender, CollectionChangeArgs e)
        {
            Project p = e.Item as Project;
            foreach(IIsDirtyTracker tracker in this.trackers)
            {
                p.RemoveIsDirtyTracker(tracker);
            }
            if(this.startUpProject == p)
            {
                this.StartUpProject = null;
            }
        }
    }
}

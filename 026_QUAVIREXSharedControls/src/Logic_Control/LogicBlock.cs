/*
 * A LogicBlock is a node in a logic tree. It holds an ordered list of child entities, which are
 * elements or nested blocks, joined by one operator that starts as And. GetListEntities hands out
 * the live list, so LogicContainer edits children through it directly. ParentId is only stored
 * here.
 */
namespace QUAVIREX.Shared.Controls.Logic_Control
{
    using QUAVIREX.Common.ComplexTriggers;
    using System;
    using System.Collections.Generic;

    public class LogicBlock : ILogicEntity
    {
        #region Members

        private readonly List<ILogicEntity>
            _listEntities;

        #endregion Members

        #region Constructor

        public LogicBlock()
        {
            _listEntities = new List<ILogicEntity>();
            LogicOperator = enComplexTriggerLogicOperator.And;
        }

        #endregion Constructor

        #region Properties

        public enComplexTriggerLogicOperator LogicOperator { get; set; }

        public Guid ParentId { get; set; }

        #endregion Properties

        #region Functions

        public List<ILogicEntity> GetListEntities()
        {
            return _listEntities;
        }

        /// <summary>
        /// Appends without any check, so nulls and duplicates are kept, and the result is always
        /// true.
        /// </summary>
        public bool AddEntity(ILogicEntity entity)
        {
            _listEntities.Add(entity);

            return true;
        }

        #endregion Functions
    }
}
